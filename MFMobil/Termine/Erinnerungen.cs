/*
 * Collects reminders from the stored appointments and from the alarms of OS calendar events. It
 * splits them by the current time into due ones and the earliest future batch, and keeps XML
 * documents of reminders already shown and of pending ones. BuildErinnerungen opens the
 * appointment document itself and fills arrays the caller owns.
 * Stammdaten_AusgefuehrteErinnerungen.Aktualisiere then passes on only reminders whose key (GUID
 * plus reminder time) it has not recorded yet, and saves. CErinnerungAusschaltenData copies an
 * item's fields so its appointment's reminder can be switched off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.XMLHelper;
using MFMobil.CalendarFromOS;
using MFMobil.Termine.DocView;
using MFMobil.Termine.XMLElement;

namespace MFMobil.Termine.Base
{
	public enum T_BuildErinnerungen_Art { Erinnerungen }

	/// <summary>One reminder: its appointment's data and when it is due.</summary>
	public class CErinnerungsItem : XmlElementComposite
	{
		/// <summary>
		/// Round-trip format for the reminder time. The seconds are kept so that alarms given in
		/// seconds stay exact. GetSchluessel uses this string as it is, so the same appointment
		/// with the same time always yields the same key.
		/// </summary>
		const string FORMAT = "yyyy-MM-dd HH:mm:ss";
		public XmlElementDataValueString m_XmlGUID = new XmlElementDataValueString("GUID");
		public XmlElementDataValueString m_XmlDatum = new XmlElementDataValueString("Datum");
		public XmlElementDataValueString m_XmlZeit = new XmlElementDataValueString("Zeit");
		public XmlElementDataValueString m_XmlAnlass = new XmlElementDataValueString("Anlass");
		public XmlElementDataValueString m_XmlBeteiligte = new XmlElementDataValueString("Beteiligte");
		public XmlElementDataValueString m_XmlErinnerungszeit = new XmlElementDataValueString("Erinnerungszeit");
		public XmlElementDataValueBool m_XmlTempIstFeiertagEintrag = new XmlElementDataValueBool("IstFeiertagEintrag");

		public CErinnerungsItem() : base("Erinnerung") { }

		public CErinnerungsItem(string GUID, DateTime Start, string Anlass, string Beteiligte, DateTime Erinnerungszeit, bool IstFeiertagEintrag) : this()
		{
			m_XmlGUID.Value = GUID;
			// Only the date and HH:mm of Start are kept, so GetStart rebuilds the start without
			// seconds: an OS event starting at 10:00:30 comes back as 10:00.
			m_XmlDatum.Value = new T_Datum(Start).ToString();
			m_XmlZeit.Value = Start.ToString("HH:mm", CultureInfo.InvariantCulture);
			m_XmlAnlass.Value = Anlass;
			m_XmlBeteiligte.Value = Beteiligte;
			m_XmlErinnerungszeit.Value = Erinnerungszeit.ToString(FORMAT, CultureInfo.InvariantCulture);
			m_XmlTempIstFeiertagEintrag.Value = IstFeiertagEintrag;
		}

		/// <summary>
		/// The same components are registered for loading and for saving; Version is not consulted.
		/// </summary>
		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlGUID);
			AddXmlElement(m_XmlDatum);
			AddXmlElement(m_XmlZeit);
			AddXmlElement(m_XmlAnlass);
			AddXmlElement(m_XmlBeteiligte);
			AddXmlElement(m_XmlErinnerungszeit);
			AddXmlElement(m_XmlTempIstFeiertagEintrag);
		}

		/// <summary>
		/// ParseExact accepts nothing but FORMAT, so an empty or differently written stored value
		/// throws FormatException.
		/// </summary>
		public DateTime GetErinnerungszeit() { return DateTime.ParseExact(m_XmlErinnerungszeit.Value, FORMAT, CultureInfo.InvariantCulture); }
		public DateTime GetStart() { return CZeitstempelHelper.GetFromDateTime(T_Datum.Parse(m_XmlDatum.Value), T_Zeit.Parse(m_XmlZeit.Value)); }
		/// <summary>
		/// The key includes the reminder time, so changing an appointment's lead (15 to 30 minutes)
		/// gives a new key, and the reminder counts as not yet shown.
		/// </summary>
		internal string GetSchluessel() { return m_XmlGUID.Value + "|" + m_XmlErinnerungszeit.Value; }

		public string GetAnwenderErinnerungText()
		{
			string Text = CCommon.Concat(" ", m_XmlDatum.Value, m_XmlZeit.Value, m_XmlAnlass.Value);
			// Yields Datum, Zeit and Anlass, followed by " mit " and the participants only when
			// there are any.
			return string.IsNullOrEmpty(m_XmlBeteiligte.Value) ? Text : Text + " mit " + m_XmlBeteiligte.Value;
		}
	}

	public class CErinnerungsItemArray : XmlElementList<CErinnerungsItem>
	{
		/// <summary>
		/// The factory creates empty items for the list to fill when a document is loaded.
		/// </summary>
		public CErinnerungsItemArray() : base("Erinnerungen", () => new CErinnerungsItem()) { }
	}

	public static class CErinnerungsAktualisierung
	{
		/// <summary>The reminder time is the start less the lead. Due: it has come and the appointment has not begun;
		/// future: the earliest still ahead (Best), the ones the reminder job is scheduled for. Switched-off reminders are left out.</summary>
		public static void BuildErinnerungen(CErinnerungsItemArray Faellig, CErinnerungsItemArray InZukunft, out DateTime? Best, T_BuildErinnerungen_Art Art)
		{
			List<CErinnerungsItem> Alle = new List<CErinnerungsItem>();
			CTerminDoc Doc = new CTerminDoc();
			// A fresh document is opened and waited on synchronously at each call, so this blocks
			// the calling thread until loading ends.
			Doc.OnOpenDocument().Wait();
			foreach( XmlElementTermin t in Doc.m_Termine.GetList() )
			{
				// ErinnerungMinuten defaults to KEINE_ERINNERUNG, so appointments that never got a
				// lead have no reminder.
				if( t.m_XmlErinnerungMinuten.Value == XmlElementTermin.KEINE_ERINNERUNG || t.m_XmlErinnerungAus.Value )
					continue;
				DateTime Start = t.GetStart();
				// Reminder time = start minus lead: a 10:00 start with 15 minutes gives 09:45.
				// With a lead of 0 the reminder time equals the start, and the due test below
				// (time <= now < start) can never hold for it.
				Alle.Add(new CErinnerungsItem(t.m_XmlGUID.Value, Start, t.m_XmlAnlass.Value, t.m_XmlBeteiligte.Value, Start.AddMinutes(-t.m_XmlErinnerungMinuten.Value), t.m_XmlIstJahrestag.Value));
			}
			// OS events are read only for the range of CZeitbereich.NaechsterMonat, and each alarm
			// of an event becomes its own item. The key text is "OS:" plus title and sortable
			// start, and the event's location takes the participants' place. An alarm of 900
			// seconds lies 15 minutes before the start.
			CZeitbereich Monat = CZeitbereich.NaechsterMonat();
			foreach( CBaseCalendarItem Item in CCalendarFromOSAccess.GetCalendarItems(Monat.m_Von, Monat.m_Bis) )
				foreach( double Sekunden in Item.m_AlarmeInSekunden )
					Alle.Add(new CErinnerungsItem("OS:" + Item.m_Title + "@" + Item.m_Start.ToString("s"), Item.m_Start, Item.m_Title, Item.m_Ort, Item.m_Start.AddSeconds(-Sekunden), false));

			// Now is read once, so every item is judged against the same instant.
			DateTime Now = DateTime.Now;
			Best = null;
			foreach( CErinnerungsItem e in Alle )
			{
				DateTime Zeit = e.GetErinnerungszeit();
				// Due means the reminder time has passed and the appointment has not started. Once
				// the start is reached the item falls into neither branch and is dropped.
				if( Zeit <= Now && Now < e.GetStart() )
					Faellig.GetList().Add(e);
				else if( Zeit > Now )
				{
					// Only the items sharing the earliest future time are kept: an earlier time
					// clears the list, and an equal one is appended. With times 10:00, 09:30 and
					// 09:30, Best is 09:30 and InZukunft holds two items. Faellig is never
					// cleared, and InZukunft is untouched when nothing lies ahead (Best stays
					// null).
					if( Best == null || Zeit < Best.Value )
					{
						InZukunft.GetList().Clear();
						Best = Zeit;
					}
					if( Zeit == Best.Value )
						InZukunft.GetList().Add(e);
				}
			}
		}
	}

	/// <summary>The reminders already shown (device document).</summary>
	public class Stammdaten_AusgefuehrteErinnerungen : CDocument
	{
		public CErinnerungsItemArray m_AusgefuehrteErinnerungen = new CErinnerungsItemArray();

		public Stammdaten_AusgefuehrteErinnerungen() : base("AusgefuehrteErinnerungen.xml") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_AusgefuehrteErinnerungen);
		}

		/// <summary>Puts into Neue only the reminders not recorded before, and records them.</summary>
		public async Task Aktualisiere(CErinnerungsItemArray Alle, CErinnerungsItemArray Neue)
		{
			// Bekannt.Add also drops duplicates within Alle itself, so two items with the same key
			// yield one new item. Nothing here removes recorded entries, and the document is saved
			// even when nothing was new.
			HashSet<string> Bekannt = new HashSet<string>(m_AusgefuehrteErinnerungen.GetList().Select(e => e.GetSchluessel()));
			foreach( CErinnerungsItem e in Alle.GetList() )
			{
				if( Bekannt.Add(e.GetSchluessel()) )
				{
					Neue.GetList().Add(e);
					m_AusgefuehrteErinnerungen.GetList().Add(e);
				}
			}
			await OnSaveDocument();
		}
	}

	/// <summary>The future reminders that the reminder job shows when it runs (device document).</summary>
	public class Stammdaten_AusstehendeErinnerungen : CDocument
	{
		public CErinnerungsItemArray m_AusstehendeErinnerungen = new CErinnerungsItemArray();

		public Stammdaten_AusstehendeErinnerungen() : base("AusstehendeErinnerungen.xml") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_AusstehendeErinnerungen);
		}
	}

	/// <summary>
	/// With a null item all fields stay null. For an OS alarm m_GUID starts with "OS:", which
	/// matches no appointment in CTerminView.ErinnerungAusschalten.
	/// </summary>
	public class CErinnerungAusschaltenData
	{
		public string m_GUID, m_Datum, m_Zeit, m_Anlass, m_Beteiligte;

		public CErinnerungAusschaltenData(CErinnerungsItem Item)
		{
			if( Item == null )
				return;
			m_GUID = Item.m_XmlGUID.Value;
			m_Datum = Item.m_XmlDatum.Value;
			m_Zeit = Item.m_XmlZeit.Value;
			m_Anlass = Item.m_XmlAnlass.Value;
			m_Beteiligte = Item.m_XmlBeteiligte.Value;
		}
	}
}
