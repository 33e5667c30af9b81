/*
 * Checks that device calendars reach the Termine screens only after the calendar permission is
 * granted and a calendar is switched on. The first test sets up two calendars with events and a
 * reminder, enables only calendar 1, then runs job 2 so its reminders appear. The second test
 * never grants the permission and expects an explanation and no calendar names.
 */
using System;
using Xunit;

public class KalenderTests
{
	[Fact]
	public void ChosenCalendar_ItsEventsShowInTermine_AndItsAlarmsInTheReminders()
	{
		// Events are placed tomorrow so they stay in the future whenever the test runs. The
		// all-day event spans to the following midnight and is expected to show as 00:00 to 23:59
		// on one date.
		DateTime Morgen = DateTime.Today.AddDays(1);
		string Tag = Morgen.ToString("yyyy-MM-dd"), Datum = Morgen.ToString("dd.MM.yyyy");
		Device d = new Device().Rechte("Termine");
		string Out = d.Run("start", "grant READ_CALENDAR", "calendar 1 Privat me@x", "calendar 2 Arbeit me@y",
			$"event 10 1 {Tag}T00:00 {Morgen.AddDays(1):yyyy-MM-dd}T00:00 1 Urlaub", $"event 11 1 {Tag}T10:00 {Tag}T11:00 0 Zahnarzt",
			$"event 12 2 {Tag}T12:00 {Tag}T13:00 0 Meeting", "reminder 11 15",
			"press Termine", "press OS-Kalender", "switch 1", "press Kalender öffnen", "install android.intent.action.VIEW", "press Kalender öffnen", "back", "back", "run 2", "press Termine");
		Assert.Contains("== Google Kalender\nPrivat\n(1: off)\nArbeit\n(2: off)\n[Kalender öffnen]", Out);
		Assert.Contains("APP started android.intent.action.VIEW content://com.android.calendar/time/", Out);
		Assert.Contains($"{Datum} 00:00 - {Datum} 23:59 Urlaub\n{Datum} 10:00 - {Datum} 11:00 Zahnarzt\n", Out);
		Assert.DoesNotContain(":00 Meeting", Out);
		// reminder 11 15 sets the alarm 15 minutes before the 10:00 event, hence 09:45.
		Assert.Contains($"Erinnerung um {Morgen:dd.MM.yy} 09:45: {Datum} 10:00 Zahnarzt", Out);
		Assert.DoesNotContain("CURSORS", Out);
	}

	[Fact]
	public void RefusedPermission_SaysSo_AndListsNothing()
	{
		string Out = new Device().Rechte("Termine").Run("start", "calendar 1 Privat me@x", "press Termine", "press OS-Kalender");
		Assert.Contains("== Google Kalender\nDer Zugriff auf die Kalender wurde verweigert.\n", Out);
		Assert.DoesNotContain("\nPrivat\n", Out);
	}
}
