/*
 * Renders the four home-screen widgets and taps their rows. Each test writes a local data file,
 * requests a widget with an optional row number to tap, and checks both the rendered rows and the
 * screen the tap opens. Row 1 shows the data status, kein Datenstand here since no update has run,
 * and data rows start at 2. A missing right turns the data rows into a Kein Zugang line and a tap
 * into an alert.
 */
using System;
using Xunit;

public class WidgetTests
{
	/// <summary>
	/// Dates are computed from today so that Morgen lies inside the Termine widget's window and
	/// Spaeter, two months ahead, falls outside it.
	/// </summary>
	static readonly string Morgen = DateTime.Today.AddDays(1).ToString("dd.MM.yyyy"), Spaeter = DateTime.Today.AddMonths(2).ToString("dd.MM.yyyy");

	[Fact]
	public void TerminWidget_ShowsTheNextMonth_AndATapOpensThatAppointment()
	{
		Device d = new Device().Rechte("Termine").Doc("Termine.xml", "<Dokument><Termine><Item><GUID>b</GUID><Datum>" + Morgen + "</Datum><Zeit>12:00</Zeit><Anlass>Zwei</Anlass></Item>"
			+ "<Item><GUID>a</GUID><Datum>" + Morgen + "</Datum><Zeit>08:00</Zeit><Anlass>Eins</Anlass></Item><Item><GUID>c</GUID><Datum>" + Spaeter + "</Datum><Anlass>Weit</Anlass></Item></Termine></Dokument>");
		string Out = d.Run("start", "widget TerminWidget 3");
		// Items are sorted by date and time, so Eins at 08:00 comes before Zwei although it is
		// second in the file, and Weit is dropped. Tapping row 3 therefore opens Zwei.
		Assert.Contains($"WIDGET Terminplaner\n  1: kein Datenstand\n  2: {Morgen} 08:00 Eins\n  3: {Morgen} 12:00 Zwei\n==", Out);
		Assert.Contains($"== Termine\n[Neuer Termin]\n[OS-Kalender]\nz.Zt. keine zukünftigen Erinnerungsjobs geplant.\nGewählt: {Morgen} 12:00 Zwei\n", Out);
	}

	[Fact]
	public void Widgets_WithoutTheRight_SayNoAccess_AndATapSaysSo()
	{
		Device d = new Device();
		Assert.Contains("WIDGET Terminplaner\n  1: kein Datenstand\n  2: Kein Zugang\n", d.Run("start", "widget TerminWidget"));
		// Tapping the Kein Zugang row raises the same no-access alert as the start page.
		Assert.Contains("ALERT Information: Kein Zugang zu MF Termine", d.Run("widget TerminWidget 2"));
		string Out = d.Run("start", "widget BstPlanerWidget 2");
		Assert.Contains("WIDGET Baustellenplaner\n  1: kein Datenstand\n  2: Kein Zugang\n", Out);
		Assert.Contains("ALERT Information: Kein Zugang zu MF Baustellenplaner", Out);
	}

	[Fact]
	public void AnruflistenWidget_NewestFirst_AndATapOpensThatCall()
	{
		Device d = new Device().Rechte("Anrufmonitor").Doc("Anrufliste.xml", "<Dokument><Anrufe><Anruf><Zeit>2026-12-13 09:30</Zeit><Nummer>0711</Nummer><Name>Alt</Name></Anruf>"
			+ "<Anruf><Zeit>2026-12-14 09:30</Zeit><Nummer>089</Nummer></Anruf></Anrufe></Dokument>");
		string Out = d.Run("start", "widget AnruflistenWidget 3");
		// Newest call first; a Name, where present, is appended after the number, and tapping row
		// 3 opens that older call.
		Assert.Contains("WIDGET Büro Anrufliste\n  1: kein Datenstand\n  2: 2026-12-14 09:30 089\n  3: 2026-12-13 09:30 0711 Alt\n", Out);
		Assert.Contains("== Anrufliste\nGewählt: 2026-12-13 09:30 0711 Alt\n", Out);
	}

	[Fact]
	public void InterneMailWidget_NewestFirst_AndATapOpensThatMail()
	{
		Device d = new Device().Rechte("InterneMail").Doc("InterneMails.xml", "<Dokument><Mails><Mail><ID>1</ID><Absender>A</Absender><Betreff>Alt</Betreff><Zeit>2026-12-13 09:30</Zeit></Mail>"
			+ "<Mail><ID>2</ID><Absender>B</Absender><Betreff>Neu</Betreff><Text>Hallo</Text><Zeit>2026-12-14 09:30</Zeit></Mail></Mails></Dokument>");
		string Out = d.Run("start", "widget InterneMailWidget 2");
		// Tapping row 2 picks the newest mail, and the mail view then shows its Text below the
		// heading line.
		Assert.Contains("WIDGET interne Mails\n  1: kein Datenstand\n  2: 2026-12-14 09:30 B: Neu\n  3: 2026-12-13 09:30 A: Alt\n", Out);
		Assert.Contains("== Interne Mail\n[Neue Mail]\nGewählt: 2026-12-14 09:30 B: Neu\nHallo\n", Out);
	}

	[Fact]
	public void BstPlanerWidget_ARowALine_AndATapOpensThatEntry()
	{
		Device d = new Device().Rechte("BstPlaner").Doc("BstPlaner.xml", "<Dokument><Eintraege><Eintrag><ID>1</ID><Datum>" + Morgen + "</Datum><Baustelle>Hof</Baustelle><Text>Meier\nSchulz</Text></Eintrag>"
			+ "<Eintrag><ID>2</ID><Datum>" + Spaeter + "</Datum><Baustelle>Weit</Baustelle><Text>X</Text></Eintrag></Eintraege></Dokument>");
		string Out = d.Run("start", "widget BstPlanerWidget 3");
		// A multi-line Text takes one widget row per line, so Schulz fills row 3 and the entry two
		// months ahead is not shown. Tapping row 3 still opens the Hof entry.
		Assert.Contains($"WIDGET Baustellenplaner\n  1: kein Datenstand\n  2: {Morgen} Hof: Meier\n  3: Schulz\n==", Out);
		Assert.Contains($"== Baustellenplaner\nGewählt: {Morgen} Hof: Meier\nSchulz\n", Out);
	}
}
