/*
 * Starts the device process on appointment documents built by Device.Termine and checks its output
 * for three things: which reminders become notifications, how the follow-up job 3 is scheduled or
 * cancelled, and that state kept in the device folder stops a reminder from being shown twice.
 */
using Xunit;

public class ErinnerungTests
{
	[Fact]
	public void ReminderUpdate_NotifiesDueOnes_AndSchedulesJob3ForTheEarliestFuture()
	{
		string Um = System.DateTime.Now.AddMinutes(90).ToString("HH:mm");
		Device d = new Device().Rechte("Termine").Doc("Termine.xml", Device.Termine(
			("due", 10, 15, "<Beteiligte>Meier</Beteiligte>"), ("jahr", 10, 15, "<Jahrestag>True</Jahrestag>"), ("zwei", 11, 15, ""),
			("spaet", 180, 30, ""), ("frueh", 120, 30, ""), ("aus", 10, 15, "<ErinnerungAus>True</ErinnerungAus>"),
			("begonnen", -5, 15, ""), ("ohne", 10, -1, "")));
		// Notification IDs begin at 101 because the counter starts at 100 and is incremented
		// before use, so tap 103 acts on the third notification, the one for zwei.
		string Out = d.Run("start", "run 2", "tap 103", "screen");
		Assert.Matches("NOTIFICATION 101: MF Termin: .* Termin due mit Meier \\(sound, vibration, light\\) \\[tap\\] \\[swipe\\]", Out);
		Assert.Matches("NOTIFICATION 102: MF Jahrestag: .* Termin jahr \\(silent\\)\n", Out);
		Assert.Matches("NOTIFICATION 103: MF Termin: .* Termin zwei", Out);
		Assert.DoesNotContain("NOTIFICATION 104", Out);
		// frueh, at 120 minutes with a 30-minute lead, is the earliest future reminder: 90
		// minutes, or 5400 s, ahead. The pattern also accepts slightly less for the time spent
		// before the run.
		Assert.Matches("JOB 3: ErinnereAnwenderService once in 5[34]\\d\\d s, persisted", Out);
		Assert.Contains("um " + Um + "\n", Out);
		Assert.Matches("Erinnerung ausgeschaltet: .* Termin zwei", Out);
	}

	[Fact]
	public void ReminderJob_ShowsTheOneItIsScheduledFor_Once_AndRebuilds()
	{
		Device d = new Device().Rechte("Termine").Doc("Termine.xml", Device.Termine(("a", 120, 30, ""), ("b", 20, 15, "")));
		string Out = d.Run("start", "run 2", "run 3", "run 3");
		Assert.Matches("> run 3\nNOTIFICATION 101: MF Termin: .* Termin b", Out);
		Assert.DoesNotContain("NOTIFICATION 102", Out);
		Assert.Contains("<Erinnerungen>", d.Read(d.m_DeviceDir, "AusstehendeErinnerungen.xml"));
		Assert.Contains("JOB 3", Out);
	}

	[Fact]
	public void ReminderUpdate_ShowsNoReminderTwice_AndCancelsJob3WhenNothingIsAhead()
	{
		Device d = new Device().Rechte("Termine").Doc("Termine.xml", Device.Termine(("a", 10, 15, "")));
		// The second process runs on the same folders, so it sees what the first one stored.
		d.Run("start", "run 2");
		string Out = d.Run("start", "run 2", "press Termine");
		Assert.DoesNotContain("NOTIFICATION", Out);
		Assert.DoesNotContain("JOB 3", Out);
		Assert.Contains("Lösche zukünftigen Erinnerungsjob", Out);
	}
}
