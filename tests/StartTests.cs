using Xunit;

public class StartTests
{
	[Fact]
	public void Launch_ShowsModuleButtons_AndSchedulesBothJobs()
	{
		string Out = new Device().Run("start", "jobs");
		Assert.Contains("== MF Mobil\n[Termine]\n[Interne Mail]\n[Anrufliste]\n[Baustellenplaner]\n[Kunden]\n[Anrufliste Handy]\n[Beenden]", Out);
		Assert.Contains("JOB 1: DatenaktualisierungImHintergrundService periodic every 60 min, persisted", Out);
		Assert.Contains("JOB 2: AktualisierungErinnerungenService periodic every 120 min, persisted", Out);
	}
}
