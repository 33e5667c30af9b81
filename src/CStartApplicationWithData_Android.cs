/*
 * Picks the handler for the intent that launched the app, and defines the actions a
 * DoActionMFMobil command leads to. Create asks each candidate's GehoertZu in a fixed order and
 * returns the first match, or null. A DoActionMFMobil start passes its command, note text and
 * files to CStartApplicationWithData_ViaMFMobil_Android, whose base chooses OnInterneMail,
 * OnInterneMailDocChat or OnTerminnotiz. Each of these builds a small action object and passes it
 * into the mail or appointment document it opens. The object also supplies the view callback that
 * fills in the new page.
 */
using Android.Content;
using MFXGlobal.Base;
using PlattformSpecific.Android.Base;
using PlattformSpecific.Android.IPC;
using PlattformSpecific.Android.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MFMobil.Droid
{
	public static class CStartApplicationWithData_AndroidMain
	{
		/// <summary>
		/// Order matters because the first true result wins, and GehoertZu may also copy intent
		/// extras into the candidate. A broader check placed earlier would hide a more specific
		/// one, so DoActionMFMobil is tried last.
		/// </summary>
		public static CStartApplicationWithData Create(Intent intent)
		{
			CStartApplicationWithData_BaseAndroid W;

			W = new Widgets.Termin.TerminWidgetStartApplicationWithData();
			if( W.GehoertZu(intent) )
				return W;

			W = new Droid.Widgets.Anruflisten.AnruflistenWidgetStartApplicationWithData();
			if( W.GehoertZu(intent) )
				return W;

			W = new MFMobil.Droid.Widgets.InterneMail.InterneMailWidgetStartApplicationWithData();
			if( W.GehoertZu(intent) )
				return W;

			W = new CStartApplicationWithData_FromSendTo();
			if( W.GehoertZu(intent) )
				return W;

			W = new CStartApplicationWithData_ErinnerungAusschalten();
			if( W.GehoertZu(intent) )
				return W;

			W = new MFMobil.Droid.Widgets.BstPlaner.BstPlanerWidgetStartApplicationWithData();
			if( W.GehoertZu(intent) )
				return W;

			W = new CStartApplicationWithData_ShowIMail();
			if( W.GehoertZu(intent) )
				return W;

			W = new CStartApplicationWithData_StarteKundeMitTelNr();
			if( W.GehoertZu(intent) )
				return W;

			W = new CStartApplicationWithData_DoActionMFMobil();
			if( W.GehoertZu(intent) )
				return W;

			// Null means the intent carries no recognised start data.
			return null;
		}
	}

	/// <summary>
	/// Opens the appointment module for a memo entry, passing itself into the document as the start
	/// handler.
	/// </summary>
	class CDoActionMFMobil_Terminnotiz : Termine.DocView.ITerminWidgetStartApplicationWithData
	{
		string m_Hinweistext;

		public CDoActionMFMobil_Terminnotiz( string _Hinweistext )
		{
			m_Hinweistext = _Hinweistext;			
		}
		public void BehandleTerminStart(Termine.DocView.CTerminView pg)
		{
			Termine.DocView.CTerminView_CreateNewTermin pgCreatNew;

			// Starts a create page preset with the memo type, using the note text as the occasion.
			pgCreatNew = new Termine.DocView.CTerminView_CreateNewTermin( pg.m_TerminDoc );
			pgCreatNew.InitalItem.m_XmlKategorie.Value = MFMobil.Termine.XMLElement.XmlElementTermin.TERMINTYP_MEMO;
			pgCreatNew.InitalItem.m_XmlAnlass.Value = m_Hinweistext;
			pg.StartNewPage(pgCreatNew, true);
		}
		internal void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			Termine.DocView.CTerminDoc Doc = new Termine.DocView.CTerminDoc(this);
			// Without access rights, only an alert is shown, posted to the main thread, and no
			// page is opened.
			if( Doc.HabeZugangsrecht() == false )
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => pg.DisplayAlert("Information", "Kein Zugang zu " + Doc.GetProjektTitle(), "OK") );
				return; // Keine Berechtigung für MFTermine vorhanden
			}
			pg.StartNewPage(Doc.CreateView(), false);
		}
	}

	/// <summary>
	/// Its GehoertZu always claims the intent. Create never tries this class; only the via-MFMobil
	/// dispatcher builds it directly.
	/// </summary>
	class CDoActionMFMobil_InterneMail : PlattformSpecific.Android.Widgets.CStartApplicationWithData_BaseAndroid, InterneMail.DocView.IInterneMailWidgetStartApplicationWithData
	{
		string m_Hinweistext;
		string m_Dateinamen;

		public CDoActionMFMobil_InterneMail( string _Hinweistext, string _Dateinamen )
		{
			m_Hinweistext = _Hinweistext;
			m_Dateinamen = _Dateinamen;			
		}
		public void BehandleInterneMailStart(InterneMail.DocView.CInterneMailView pg)
		{
			List<string> DateinamenListe = null;
			// m_Dateinamen is a semicolon list, so "a.pdf;b.jpg" gives two names. Null or empty
			// passes a null list, not an empty one.
			if( string.IsNullOrEmpty(m_Dateinamen) == false )
			{
				DateinamenListe = m_Dateinamen.Split(';').ToList();
			}
			InterneMail.DocView.CInterneMailView_CreateNew pgCreatNew = new InterneMail.DocView.CInterneMailView_CreateNew(pg, pg.m_InterneMailDoc, m_Hinweistext, null, null, DateinamenListe);
			pg.StartNewPage(pgCreatNew, true);
		}
		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			StarteSimpleOnlyDataDocument(pg, new InterneMail.DocView.CInterneMailDoc(this));
		}
		public override bool GehoertZu(Intent intent)
		{
			return true;
		}
	}

	/// <summary>
	/// Opens internal mail and switches the view into document chat for one file name.
	/// </summary>
	class CDoActionMFMobil_InterneMailDocChat : PlattformSpecific.Android.Widgets.CStartApplicationWithData_BaseAndroid, InterneMail.DocView.IInterneMailWidgetStartApplicationWithData
	{
		string m_Dateiname;

		public CDoActionMFMobil_InterneMailDocChat( string _Dateiname )
		{
			m_Dateiname = _Dateiname;			
		}
		public void BehandleInterneMailStart(InterneMail.DocView.CInterneMailView pg)
		{
			pg.ChangeToDocChatMode(m_Dateiname);
		}
		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			StarteSimpleOnlyDataDocument(pg, new InterneMail.DocView.CInterneMailDoc(this));
		}
		public override bool GehoertZu(Intent intent)
		{
			return true;
		}
	}

	class CStartApplicationWithData_ViaMFMobil_Android : MFXGlobal.Base.CStartApplicationWithData_ViaMFMobilBase
	{
		public CStartApplicationWithData_ViaMFMobil_Android( string _Befehl, string _Hinweistext, string _Dateien )
			: base( _Befehl, _Hinweistext, _Dateien )
		{
		}
		protected override void OnInterneMail(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			CDoActionMFMobil_InterneMail Sw;

			// m_Dateien is passed here as the semicolon-separated file list.
			Sw = new CDoActionMFMobil_InterneMail(m_Hinweistext, m_Dateien);
			Sw.BehandleStart(pg);
		}
		protected override void OnInterneMailDocChat(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			CDoActionMFMobil_InterneMailDocChat Sw;

			// The same m_Dateien value is used here as one chat file name.
			Sw = new CDoActionMFMobil_InterneMailDocChat(m_Dateien);
			Sw.BehandleStart(pg);
		}
		protected override void OnTerminnotiz(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			CDoActionMFMobil_Terminnotiz W = new CDoActionMFMobil_Terminnotiz(m_Hinweistext);
			W.BehandleStart(pg);
		}
	}

	/// <summary>
	/// Start hands the command, note text and file fields to the Android dispatcher, which opens
	/// the matching module.
	/// </summary>
	public class CStartApplicationWithData_DoActionMFMobil : CStartApplicationWithData_DoActionMFMobilBase
	{
		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			CStartApplicationWithData_ViaMFMobil_Android w = new CStartApplicationWithData_ViaMFMobil_Android( m_Befehl, m_Hinweistext, m_Dateien );
			w.BehandleStartViaMFMobil(pg);
		}
	}
}
