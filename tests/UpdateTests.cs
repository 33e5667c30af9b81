/*
 * Checks the background update job and the widget refresh it triggers. With all four rights and
 * server files, run 1 copies each file to the device folder, refreshes the matching widget,
 * announces new mail and posts a progress notification. A second run 1 must produce nothing.
 * Without rights the job does nothing, and a data source with no matching widget only writes a
 * trace line.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class UpdateTests
{
	[Fact]
	public void BackgroundUpdate_CopiesTheServerFiles_UpdatesTheWidgets_AndAnnouncesNewMails()
	{
		Device d = new Device().Rechte("Termine", "InterneMail", "Anrufmonitor", "BstPlaner")
			.Server("Termine.xml", Device.Termine(("t", 60 * 24, -1, "")))
			.Server("InterneMails.xml", "<Dokument><Mails><Mail><ID>1</ID><Absender>Chef</Absender><Betreff>Urlaub</Betreff><Zeit>2026-12-13 09:30</Zeit></Mail></Mails></Dokument>")
			.Server("Anrufliste.xml", "<Dokument><Anrufe><Anruf><Zeit>2026-12-13 09:30</Zeit><Nummer>0711</Nummer></Anruf></Anrufe></Dokument>")
			.Server("BstPlaner.xml", "<Dokument><Eintraege><Eintrag><ID>1</ID><Datum>" + System.DateTime.Today.ToString("dd.MM.yyyy") + "</Datum><Baustelle>Hof</Baustelle><Text>Meier</Text></Eintrag></Eintraege></Dokument>");
		string Out = d.Run("start", "widget TerminWidget", "widget AnruflistenWidget", "widget InterneMailWidget", "widget BstPlanerWidget", "run 1", "run 1");
		Assert.Contains("NOTIFICATION 101: Neue interne Mail von Chef: Urlaub", Out);
		Assert.Contains("NOTIFICATION 102: Aktualisiere MF Mobil: Termine aktualisiert\nAnrufliste aktualisiert\nInterne Mail aktualisiert\nBaustellenplaner aktualisiert", Out);
		Assert.Matches("WIDGET Terminplaner\n  1: Stand: .*\n  2: .* Termin t\n", Out);
		Assert.Matches("WIDGET Büro Anrufliste\n  1: Stand: .*\n  2: 2026-12-13 09:30 0711\n", Out);
		Assert.Matches("WIDGET interne Mails\n  1: Stand: .*\n  2: 2026-12-13 09:30 Chef: Urlaub\n", Out);
		Assert.Matches("WIDGET Baustellenplaner\n  1: Stand: .*\n  2: .* Hof: Meier\n", Out);
		// The transcript ends right after the second run 1 prompt, so the repeated update posts
		// neither a mail notification nor a progress notification.
		Assert.EndsWith("> run 1\n", Out);
		Assert.Contains("<Absender>Chef</Absender>", d.Read(d.m_DeviceDir, "InterneMails.xml"));
	}

	[Fact]
	public void BackgroundUpdate_WithoutRights_HasNothingToDo()
	{
		// With no rights there is no module to update, so run 1 adds no output after its prompt.
		Assert.EndsWith("> run 1\n", new Device().Run("start", "run 1"));
	}

	/// <summary>
	/// Minimal IDatenaktualisierungBase whose type has no widget; UpdateWidgets is expected to name
	/// this class in its trace message.
	/// </summary>
	class CAndereAktualisierung : MFXGlobal.Base.IDatenaktualisierungBase
	{
		public string GetTitel() { return "Andere"; }
		public System.Threading.Tasks.Task Aktualisiere() { return System.Threading.Tasks.Task.CompletedTask; }
	}

	[Fact]
	public void UpdateWithoutWidget_LeavesATraceLine()
	{
		StringWriter Trace = new StringWriter();
		// The listener is added before the call so the message written through Trace reaches the
		// StringWriter, and Flush pushes any buffered text out before the assertion reads it.
		System.Diagnostics.Trace.Listeners.Add(new TextWriterTraceListener(Trace));
		new MFMobil.Droid.SpecialFeatures.CSpecialFeatures_Android().UpdateWidgets(new CAndereAktualisierung());
		System.Diagnostics.Trace.Flush();
		Assert.Contains("Kein Widget für CAndereAktualisierung", Trace.ToString());
	}
}
