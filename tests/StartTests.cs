/*
 * Covers the start page and the entry points around it. These are the module buttons, the two
 * persisted periodic jobs scheduled at launch, and the Beenden button. Also covered are the
 * Anrufliste Handy button with and without the companion app installed, and the file content
 * provider serving documents from the files folder.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void Launch_ShowsModuleButtons_AndSchedulesBothJobs()
	{
		string Out = new Device().Run("start", "jobs");
		Assert.Contains("== MF Mobil\n[Termine]\n[Interne Mail]\n[Anrufliste]\n[Baustellenplaner]\n[Kunden]\n[Anrufliste Handy]\n[Beenden]", Out);
		// Job 1 is the hourly data update and job 2 the two-hourly reminder refresh; the other
		// tests trigger them by these numbers through run 1 and run 2.
		Assert.Contains("JOB 1: DatenaktualisierungImHintergrundService periodic every 60 min, persisted", Out);
		Assert.Contains("JOB 2: AktualisierungErinnerungenService periodic every 120 min, persisted", Out);
	}

	[Fact]
	public void Beenden_FinishesTheActivity()
	{
		Assert.Contains("> press Beenden\nACTIVITY finished", new Device().Run("start", "press Beenden"));
	}

	[Fact]
	public void AnruflisteHandy_NotInstalled_ShowsHintsAndOpensTheDownloadLink()
	{
		string Out = new Device().Run("start", "press Anrufliste Handy", "press https://downloads.example/download/freeware/MFAnrufliste.apk");
		Assert.Contains("MF Anrufliste nicht installiert.\nHinweis\nAufgrund von Regularien", Out);
		Assert.Contains("LINK https://downloads.example/download/freeware/MFAnrufliste.apk", Out);
	}

	[Fact]
	public void AnruflisteHandy_Installed_StartsThatApp()
	{
		string Out = new Device().Run("start", "install de.belnera.MFAnrufliste.StarteMFAnrufliste", "press Anrufliste Handy");
		Assert.Contains("APP started de.belnera.MFAnrufliste.StarteMFAnrufliste", Out);
		Assert.DoesNotContain("nicht installiert", Out);
	}

	[Fact]
	public void FileContentProvider_ServesFilesOfTheFilesFolder()
	{
		Device d = new Device().Doc("Notiz.txt", "Inhalt der Notiz");
		string Out = d.Run("query de.belnera.MFMobil Notiz.txt", "query de.belnera.MFMobil Fehlt.txt");
		// _size=16 is the character length of the text written by Doc.
		Assert.Contains("rows: 1\n_display_name=Notiz.txt; _size=16\ncontent: Inhalt der Notiz", Out);
		// Appending > to the output makes the assertion require that nothing follows rows: 0
		// except the next command prompt or the end of the transcript.
		Assert.Contains("> query de.belnera.MFMobil Fehlt.txt\nrows: 0\n>", Out + ">");
	}
}
