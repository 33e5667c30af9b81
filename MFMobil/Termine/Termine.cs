/*
 * Keeps the appointment document and what is built on it: the merged, time-ordered list of
 * appointments and OS calendar events, the list page with its reminder log, the page for a new
 * appointment, the widget rows, and the merge of a server download into the device copy.
 * CTerminDoc is the shared center. The view, the widget helper and the reminder code each open or
 * receive one and write changes back with OnSaveDocument. CTerminErinnerungTrace is one
 * process-wide log that any thread can append to and that the list page shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.Pages;
using MFXGlobal.XMLHelper;
using MFMobil.Base;
using MFMobil.CalendarFromOS;
using MFMobil.Termine.Base;
using MFMobil.Termine.DocView;
using MFMobil.Termine.XMLElement;
using WebServerBase.Zugriffsrechte;
using Xamarin.Forms;

namespace MFMobil.Termine
{
	/// <summary>What the reminder jobs did, and the platform's information about the next reminder job.</summary>
	public class CTerminErinnerungTrace
	{
		/// <summary>
		/// One instance for the whole process, so lines written anywhere show up on every list
		/// page.
		/// </summary>
		public static CTerminErinnerungTrace Current { get; } = new CTerminErinnerungTrace();

		/// <summary>
		/// Set by the platform. GetInfo calls it after the log lines so it can append its own
		/// spans; while null, only the log is shown.
		/// </summary>
		public Action<FormattedString> m_CurrentReminderInformation;
		readonly List<string> m_Zeilen = new List<string>();

		public void WriteLine(string Zeile)
		{
			// Locked because writers and GetInfo can run on different threads. Trailing newlines
			// are cut so that GetInfo adds exactly one ("x\n\n" is stored as "x").
			lock( m_Zeilen )
				m_Zeilen.Add(Zeile.TrimEnd('\n'));
		}

		public static void UpdateInfo_ErinnerungenInZukunft(StringBuilder sb, CErinnerungsItemArray Array)
		{
			// Writes one line per item: its reminder time, then the user text from
			// GetAnwenderErinnerungText.
			foreach( CErinnerungsItem Item in Array.GetList() )
				sb.AppendFormat("Erinnerung um {0:dd.MM.yy HH:mm}: {1}\n", Item.GetErinnerungszeit(), Item.GetAnwenderErinnerungText());
		}

		public static void SetNichtImplementiert(FormattedString str)
		{
			// Adds only the lead-in span; the caller appends whatever follows it.
			str.Spans.Add(new Span { Text = "Erinnerungsinformation nicht verfügbar: " });
		}

		public FormattedString GetInfo()
		{
			FormattedString fs = new FormattedString();
			// The lines are copied under the lock, but the callback below runs outside it.
			lock( m_Zeilen )
				foreach( string Zeile in m_Zeilen )
					fs.Spans.Add(new Span { Text = Zeile + "\n" });
			m_CurrentReminderInformation?.Invoke(fs);
			return fs;
		}
	}
}

namespace MFMobil.Termine.XMLElement
{
	/// <summary>One appointment.</summary>
	public class XmlElementTermin : XmlElementComposite
	{
		/// <summary>
		/// Kategorie values: 0 (the default) is an ordinary appointment, 1 a memo, which GetText
		/// marks with "Notiz:".
		/// </summary>
		public const int TERMINTYP_TERMIN = 0;
		public const int TERMINTYP_MEMO = 1;
		/// <summary>
		/// Default of ErinnerungMinuten; BuildErinnerungen skips appointments with this value.
		/// </summary>
		public const int KEINE_ERINNERUNG = -1;

		public XmlElementDataValueString m_XmlGUID = new XmlElementDataValueString("GUID");
		public XmlElementDataValueString m_XmlDatum = new XmlElementDataValueString("Datum");
		public XmlElementDataValueString m_XmlZeit = new XmlElementDataValueString("Zeit");
		public XmlElementDataValueString m_XmlAnlass = new XmlElementDataValueString("Anlass");
		public XmlElementDataValueString m_XmlBeteiligte = new XmlElementDataValueString("Beteiligte");
		public XmlElementDataValueInteger m_XmlKategorie = new XmlElementDataValueInteger("Kategorie", TERMINTYP_TERMIN);
		public XmlElementDataValueInteger m_XmlErinnerungMinuten = new XmlElementDataValueInteger("ErinnerungMinuten", KEINE_ERINNERUNG);
		public XmlElementDataValueBool m_XmlIstJahrestag = new XmlElementDataValueBool("Jahrestag");
		public XmlElementDataValueBool m_XmlErinnerungAus = new XmlElementDataValueBool("ErinnerungAus");
		public XmlElementDataValueBool m_XmlAufGeraetErstellt = new XmlElementDataValueBool("AufGeraetErstellt");

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlGUID);
			AddXmlElement(m_XmlDatum);
			AddXmlElement(m_XmlZeit);
			AddXmlElement(m_XmlAnlass);
			AddXmlElement(m_XmlBeteiligte);
			AddXmlElement(m_XmlKategorie);
			AddXmlElement(m_XmlErinnerungMinuten);
			AddXmlElement(m_XmlIstJahrestag);
			AddXmlElement(m_XmlErinnerungAus);
			AddXmlElement(m_XmlAufGeraetErstellt);
		}

		public T_Datum GetDatum() { return T_Datum.Parse(m_XmlDatum.Value); }

		public DateTime GetStart()
		{
			// An empty time means midnight of the date, so such appointments sort first within
			// their day.
			return CZeitstempelHelper.GetFromDateTime(GetDatum(), string.IsNullOrEmpty(m_XmlZeit.Value) ? new T_Zeit(0, 0, 0) : T_Zeit.Parse(m_XmlZeit.Value));
		}

		public string GetText()
		{
			string Text = CCommon.Concat(" ", m_XmlDatum.Value, m_XmlZeit.Value, m_XmlKategorie.Value == TERMINTYP_MEMO ? "Notiz:" : null, m_XmlAnlass.Value);
			// Participants are appended in parentheses only when present.
			return string.IsNullOrEmpty(m_XmlBeteiligte.Value) ? Text : Text + " (" + m_XmlBeteiligte.Value + ")";
		}
	}
}

namespace MFMobil.Termine.Base
{
	public class CTerminWidgetHelper
	{
		/// <summary>The appointments and the chosen OS calendars' events in the range, in order.</summary>
		public static List<CWidgetData> GetData(T_Datum Von, T_Datum Bis)
		{
			CTerminDoc Doc = new CTerminDoc();
			Doc.OnOpenDocument().Wait();
			// Blocks on loading. The last constructor argument is always 0, and Ref is null for OS
			// events.
			return Doc.GetEintraege(Von, Bis).Select(e => new CWidgetData(e.Text, e.Ref, e.Start.Date == DateTime.Today, 0)).ToList();
		}
	}
}

namespace MFMobil.Termine.DocView
{
	public interface ITerminWidgetStartApplicationWithData
	{
		void BehandleTerminStart(CTerminView pg);
	}

	/// <summary>The appointments (device document "Termine.xml"; the server's file has the same shape).</summary>
	public class CTerminDoc : CDocument
	{
		public const string DATEINAME = "Termine.xml";
		public XmlElementList<XmlElementTermin> m_Termine = new XmlElementList<XmlElementTermin>("Termine", () => new XmlElementTermin());
		internal readonly ITerminWidgetStartApplicationWithData m_StartData;

		/// <summary>
		/// StartData is optional and only read by CTerminView.BehandleStart; the reminder and
		/// widget code pass none.
		/// </summary>
		public CTerminDoc(ITerminWidgetStartApplicationWithData StartData = null) : base(DATEINAME)
		{
			m_StartData = StartData;
		}

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_Termine);
		}

		public bool HabeZugangsrecht() { return CZugangsrecht.Current.ZugangsInformation_Termine.m_MainZugang; }
		public string GetProjektTitle() { return "MF Termine"; }
		public override Page CreateView() { return new CTerminView(this); }

		/// <summary>The appointments of the range (all where no range is given) and the chosen OS calendars' events, by start.</summary>
		internal List<(string Ref, string Text, DateTime Start)> GetEintraege(T_Datum? Von, T_Datum? Bis)
		{
			// Without Von every appointment is taken. With Von, Bis must be given too, since
			// Bis.Value is read. The range is inclusive at both ends.
			var Result = m_Termine.GetList().Where(t => Von == null || (t.GetDatum() >= Von.Value && t.GetDatum() <= Bis.Value))
				.Select(t => (t.m_XmlGUID.Value, t.GetText(), t.GetStart())).ToList();
			CZeitbereich Monat = CZeitbereich.NaechsterMonat();
			// OS events use the given range, or next month's range when none is given. They get a
			// null Ref, since they have no GUID here.
			foreach( CBaseCalendarItem Item in CCalendarFromOSAccess.GetCalendarItems(Von ?? Monat.m_Von, Bis ?? Monat.m_Bis) )
				Result.Add((null, string.Format("{0:dd.MM.yyyy HH:mm} - {1:dd.MM.yyyy HH:mm} {2}", Item.m_Start, Item.m_Ende, Item.m_Title), Item.m_Start));
			// OrderBy is stable, so at an equal start appointments stay ahead of OS events.
			return Result.OrderBy(e => e.Item3).ToList();
		}
	}

	public class CTerminView : CListenView
	{
		public readonly CTerminDoc m_TerminDoc;
		readonly Label m_Meldung = new Label();
		readonly Label m_Info = new Label();

		/// <summary>
		/// The header holds the two buttons, the message label set by ErinnerungAusschalten and the
		/// reminder log label.
		/// </summary>
		public CTerminView(CTerminDoc Doc) : base(Doc, "Termine")
		{
			m_TerminDoc = Doc;
			Button Neu = new Button { Text = "Neuer Termin" };
			Neu.Clicked += (o, e) => StartNewPage(new CTerminView_CreateNewTermin(m_TerminDoc), true);
			Button Kalender = new Button { Text = "OS-Kalender" };
			Kalender.Clicked += (o, e) => StartNewPage(new PageCalendarFromOS(), true);
			m_Kopf.Children.Add(Neu);
			m_Kopf.Children.Add(Kalender);
			m_Kopf.Children.Add(m_Meldung);
			m_Kopf.Children.Add(m_Info);
		}

		protected override IEnumerable<(string Ref, string Text)> GetZeilen()
		{
			// The log is refreshed each time the rows are rebuilt, so it shows the lines written
			// up to then.
			m_Info.FormattedText = CTerminErinnerungTrace.Current.GetInfo();
			return m_TerminDoc.GetEintraege(null, null).Select(e => (e.Ref, e.Text));
		}

		protected override void BehandleStart() { m_TerminDoc.m_StartData?.BehandleTerminStart(this); }

		/// <summary>
		/// Looks the appointment up by GUID, sets its switched-off flag, saves synchronously and
		/// moves to its row. CDatenaktualisierung_DateiContent_Termin.Uebernehme keeps the flag
		/// through later server updates. OS reminders, whose keys start with "OS:", end in the "not
		/// found" message.
		/// </summary>
		public void ErinnerungAusschalten(CErinnerungAusschaltenData Data)
		{
			XmlElementTermin Termin = m_TerminDoc.m_Termine.GetList().FirstOrDefault(t => t.m_XmlGUID.Value == Data.m_GUID);
			if( Termin == null )
			{
				m_Meldung.Text = "Keine Erinnerung gefunden für " + CCommon.Concat(" ", Data.m_Datum, Data.m_Zeit, Data.m_Anlass);
				return;
			}
			Termin.m_XmlErinnerungAus.Value = true;
			m_TerminDoc.OnSaveDocument().Wait();
			m_Meldung.Text = "Erinnerung ausgeschaltet: " + Termin.GetText();
			GoTo(Termin.m_XmlGUID.Value);
		}
	}

	/// <summary>A new appointment from InitalItem's date, time and Anlass.</summary>
	public class CTerminView_CreateNewTermin : PageBaseWithProgress
	{
		/// <summary>
		/// Gets a fresh GUID and the current date and time, so the form opens filled with now.
		/// </summary>
		public readonly XmlElementTermin InitalItem = new XmlElementTermin();
		readonly CTerminDoc m_Doc;

		public CTerminView_CreateNewTermin(CTerminDoc Doc)
		{
			m_Doc = Doc;
			Title = "Neuer Termin";
			InitalItem.m_XmlGUID.Value = Guid.NewGuid().ToString();
			InitalItem.m_XmlDatum.Value = T_Datum.Now.ToString();
			InitalItem.m_XmlZeit.Value = DateTime.Now.ToString("HH:mm");
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The form is built only on the first appearance, so text already typed survives a
			// return to this page.
			if( Content != null )
				return;
			Entry Datum = new Entry { Text = InitalItem.m_XmlDatum.Value };
			Entry Zeit = new Entry { Text = InitalItem.m_XmlZeit.Value };
			Entry Anlass = new Entry { Text = InitalItem.m_XmlAnlass.Value };
			Button Speichern = new Button { Text = "Speichern" };
			Speichern.Clicked += async (o, e) =>
			{
				// The date and time are re-parsed, so the stored text is the parsed value rather
				// than the raw input.
				InitalItem.m_XmlDatum.Value = T_Datum.Parse(Datum.Text).ToString();
				InitalItem.m_XmlZeit.Value = T_Zeit.Parse(Zeit.Text).ToString();
				InitalItem.m_XmlAnlass.Value = Anlass.Text;
				// Marks the item as made on the device, so Uebernehme keeps it while the server
				// file lacks its GUID.
				InitalItem.m_XmlAufGeraetErstellt.Value = true;
				// Added to the document the list view holds, saved, then the page is popped.
				m_Doc.m_Termine.GetList().Add(InitalItem);
				await m_Doc.OnSaveDocument();
				await Navigation.PopAsync();
			};
			Content = new StackLayout { Children = { Datum, Zeit, Anlass, Speichern } };
		}
	}
}

namespace MFMobil.Termine.Datenaktualisierung
{
	public class CDatenaktualisierung_DateiContent_Termin : CDatenaktualisierung_DateiContent<CTerminDoc>
	{
		public override string GetTitel() { return "Termine"; }
		protected override string GetServerDatei() { return CTerminDoc.DATEINAME; }
		protected override CTerminDoc CreateDoc() { return new CTerminDoc(); }
		protected override CDatenstandInfo GetDatenstand() { return CInfoUeberDatenstand.Current.m_PropTermin; }

		/// <summary>Reminders switched off on the device stay off; appointments made on the device that the server lacks stay.</summary>
		protected override void Uebernehme(CTerminDoc Alt, CTerminDoc Neu)
		{
			HashSet<string> Aus = new HashSet<string>(Alt.m_Termine.GetList().Where(t => t.m_XmlErinnerungAus.Value).Select(t => t.m_XmlGUID.Value));
			HashSet<string> Server = new HashSet<string>(Neu.m_Termine.GetList().Select(t => t.m_XmlGUID.Value));
			foreach( XmlElementTermin t in Neu.m_Termine.GetList() )
				t.m_XmlErinnerungAus.Value |= Aus.Contains(t.m_XmlGUID.Value);
			Neu.m_Termine.GetList().AddRange(Alt.m_Termine.GetList().Where(t => t.m_XmlAufGeraetErstellt.Value && !Server.Contains(t.m_XmlGUID.Value)));
		}
	}
}
