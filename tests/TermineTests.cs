/*
 * Tests the appointment module: a Terminnotiz start that opens a new memo only with the Termine
 * right, and switching off a single reminder by GUID through start extras. It also checks the
 * reminder-job line on the Termine page. Device.Termine builds the appointment file from tuples
 * whose first item becomes the GUID and the title suffix, as in Termin b.
 */
using Xunit;

public class TermineTests
{
	const string TERMINNOTIZ = "start de.belnera.MFMobil.DoActionMFMobil Befehl=Terminnotiz Hinweistext=Kunde anrufen";

	[Fact]
	public void Terminnotiz_WithRight_OpensNewMemo_AndSavingListsIt_AlsoAfterTheDataUpdate()
	{
		Device d = new Device().Rechte("Termine").Server("Termine.xml", Device.Termine(("s", 60, -1, "")));
		// After saving, run 1 performs the background update from the server Termine.xml. The memo
		// must still be listed afterwards next to server appointment s, and it is stored locally
		// with Kategorie 1.
		string Out = d.Run(TERMINNOTIZ, "enter 1 24.12.2030", "enter 2 09:30", "press Speichern", "run 1", "start", "press Termine");
		Assert.Contains("== Neuer Termin", Out);
		Assert.Contains("<3: Kunde anrufen>", Out);
		Assert.Matches("== Termine(.|\n)*24.12.2030 09:30 Notiz: Kunde anrufen(.|\n)*> press Termine\n(.|\n)*Termin s\n(.|\n)*24.12.2030 09:30 Notiz: Kunde anrufen", Out);
		Assert.Contains("<Kategorie>1</Kategorie>", d.Read(d.m_DeviceDir, "Termine.xml"));
	}

	[Fact]
	public void Terminnotiz_WithoutRight_SaysNoAccess()
	{
		string Out = new Device().Run(TERMINNOTIZ);
		Assert.Contains("ALERT Information: Kein Zugang zu MF Termine", Out);
		Assert.DoesNotContain("Neuer Termin", Out);
	}

	[Fact]
	public void ErinnerungAusschalten_SwitchesThatReminderOff_AndKeepsItOff()
	{
		Device d = new Device().Rechte("Termine").Doc("Termine.xml", Device.Termine(("a", 60, 15, ""), ("b", 60, 15, "")));
		string Out = d.Run("start ERINNERUNGAUSCHALTEN_MAINFLAG=MFErinnerungAusschalten ERINNERUNGAUSCHALTEN_GUID=b",
			"start ERINNERUNGAUSCHALTEN_MAINFLAG=MFErinnerungAusschalten ERINNERUNGAUSCHALTEN_GUID=x ERINNERUNGAUSCHALTEN_ANLASS=Weg");
		Assert.Matches("Erinnerung ausgeschaltet: .* Termin b", Out);
		Assert.Contains("Keine Erinnerung gefunden für Weg", Out);
		// Only b is marked ErinnerungAus True while a keeps False, so switching off touches just
		// the named GUID.
		Assert.Matches("<GUID>a</GUID>(.|\n)*<ErinnerungAus>False</ErinnerungAus>(.|\n)*<GUID>b</GUID>(.|\n)*<ErinnerungAus>True</ErinnerungAus>", d.Read(d.m_DeviceDir, "Termine.xml"));
	}

	[Fact]
	public void ReminderInfo_TellsTheNextReminderJob_OrThatThereIsNone()
	{
		Device d = new Device().Rechte("Termine");
		Assert.Contains("z.Zt. keine zukünftigen Erinnerungsjobs geplant.", d.Run("start", "press Termine"));
		d.Doc("Termine.xml", Device.Termine(("a", 120, 30, "")));
		// Appointment a starts 120 minutes ahead with a 30 minute lead, so the next reminder job
		// is expected 90 minutes from now. Only hours and minutes are compared.
		string Um = System.DateTime.Now.AddMinutes(90).ToString("HH:mm");
		string Out = d.Run("start", "run 2", "press Termine");
		Assert.Matches("Starte Job mit Deadline in \\d+ ms um", Out);
		Assert.Contains("nächster Erinnerungsjob läuft um " + Um, Out);
	}
}
