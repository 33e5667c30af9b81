/*
 * Carries a reminder-dismissal request through an Intent and back. SaveTo writes a marker plus the
 * reminder's GUID, date, time, occasion and participants as string extras. On the receiving side,
 * GehoertZu checks the marker, refills m_Data from the same keys and claims the intent.
 * BehandleStart then opens the appointment document, and its view receives m_Data through
 * ErinnerungAusschalten.
 */
using PlattformSpecific.Android.Base;
using PlattformSpecific.Android.Widgets;
using Android.Content;
using MFMobil.Termine.Base;
using MFMobil.Termine.XMLElement;

namespace MFMobil.Droid
{
	public class CStartApplicationWithData_ErinnerungAusschalten : PlattformSpecific.Android.Widgets.CStartApplicationWithData_BaseAndroid, MFMobil.Termine.DocView.ITerminWidgetStartApplicationWithData
	{
		private const string MainFlag = "MFErinnerungAusschalten";
		const string EXTRA_ERINNERUNGAUSCHALTEN_MAINFLAG = "ERINNERUNGAUSCHALTEN_MAINFLAG";
		const string EXTRA_ERINNERUNGAUSCHALTEN_GUID = "ERINNERUNGAUSCHALTEN_GUID";
		const string EXTRA_ERINNERUNGAUSCHALTEN_DATUM = "ERINNERUNGAUSCHALTEN_DATUM";
		const string EXTRA_ERINNERUNGAUSCHALTEN_ZEIT = "ERINNERUNGAUSCHALTEN_ZEIT";
		const string EXTRA_ERINNERUNGAUSCHALTEN_ANLASS = "ERINNERUNGAUSCHALTEN_ANLASS";
		const string EXTRA_ERINNERUNGAUSCHALTEN_BETEILIGTE = "ERINNERUNGAUSCHALTEN_BETEILIGTE";

		CErinnerungAusschaltenData m_Data;

		/// <summary>
		/// With the default null item, m_Data starts empty and is filled only by GehoertZu.
		/// </summary>
		public CStartApplicationWithData_ErinnerungAusschalten( CErinnerungsItem ErinnerungsItem = null)
		{
			m_Data = new CErinnerungAusschaltenData(ErinnerungsItem);
		}
		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			Termine.DocView.CTerminDoc doc;

			doc = new Termine.DocView.CTerminDoc( this );
			pg.StartNewPage(doc.CreateView(), false);
		}

		public void BehandleTerminStart(MFMobil.Termine.DocView.CTerminView pg)
		{
			pg.ErinnerungAusschalten(m_Data);
		}
		public override bool GehoertZu(Intent intent)
		{
			// Equals is called on the constant, so a missing extra (null) fails the match instead
			// of throwing.
			if(  MainFlag.Equals(intent.GetStringExtra(EXTRA_ERINNERUNGAUSCHALTEN_MAINFLAG)) == false )
				return false;

			// A successful match overwrites m_Data, so this same instance must later handle the
			// start.
			m_Data.m_GUID = intent.GetStringExtra(EXTRA_ERINNERUNGAUSCHALTEN_GUID);
			m_Data.m_Datum = intent.GetStringExtra(EXTRA_ERINNERUNGAUSCHALTEN_DATUM);
			m_Data.m_Zeit = intent.GetStringExtra(EXTRA_ERINNERUNGAUSCHALTEN_ZEIT);
			m_Data.m_Anlass = intent.GetStringExtra(EXTRA_ERINNERUNGAUSCHALTEN_ANLASS);
			m_Data.m_Beteiligte = intent.GetStringExtra(EXTRA_ERINNERUNGAUSCHALTEN_BETEILIGTE);

			return true;
		}
		public void SaveTo(Intent intent)
		{
			// These keys must stay identical to those read in GehoertZu, or saved intents will no
			// longer be recognised.
			intent.PutExtra(EXTRA_ERINNERUNGAUSCHALTEN_MAINFLAG, MainFlag);
			intent.PutExtra(EXTRA_ERINNERUNGAUSCHALTEN_GUID, m_Data.m_GUID);
			intent.PutExtra(EXTRA_ERINNERUNGAUSCHALTEN_DATUM, m_Data.m_Datum);
			intent.PutExtra(EXTRA_ERINNERUNGAUSCHALTEN_ZEIT, m_Data.m_Zeit);
			intent.PutExtra(EXTRA_ERINNERUNGAUSCHALTEN_ANLASS, m_Data.m_Anlass);
			intent.PutExtra(EXTRA_ERINNERUNGAUSCHALTEN_BETEILIGTE, m_Data.m_Beteiligte);
		}
	}
}
