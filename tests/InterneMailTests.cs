/*
 * Drives the internal-mail feature end to end through a scripted Device. Each test builds a device
 * with rights, local documents or server files. It then feeds share intents, activity starts, job
 * runs and taps through Run, and checks the returned transcript or the XML written to the server
 * folder. MitDateien prepares the common case: a device holding the InterneMail right plus three
 * small files, so shares can point at real and at absent paths. The tests cover plain text, single
 * and multiple attachments, unreadable input, the DoAction commands and the tap on a new-mail
 * notification.
 */
using System.IO;
using Xunit;

public class InterneMailTests
{
	/// <summary>
	/// Writes the files into the parent of m_DeviceDir, not into m_DeviceDir itself, and hands that
	/// parent back through Dir so share commands can name them. fehlt.pdf and fehlt.png are never
	/// created here, which the unreadable-share test relies on.
	/// </summary>
	static Device MitDateien(out string Dir)
	{
		Device d = new Device().Rechte("InterneMail");
		Dir = Path.GetDirectoryName(d.m_DeviceDir);
		File.WriteAllText(Path.Combine(Dir, "a.pdf"), "PDF");
		File.WriteAllText(Path.Combine(Dir, "b.png"), "PNG");
		File.WriteAllText(Path.Combine(Dir, "c.png"), "PNG2");
		return d;
	}

	[Fact]
	public void ShareText_OpensNewMail_AndSendPutsItOnTheServer()
	{
		Device d = new Device();
		string Out = d.Run("share text/plain Hallo Welt", "enter 1 Chef", "enter 2 Frage", "press Senden");
		Assert.Contains("== Neue interne Mail\n<1: Empfänger>\n<2: Betreff>\n<3: Hallo Welt>", Out);
		Assert.Contains("== Interne Mail", Out);
		// The \s* parts let the recipient, subject and text elements be separated by any
		// whitespace or indentation in the outbox file.
		Assert.Matches("<Empfaenger>Chef</Empfaenger>\\s*<Betreff>Frage</Betreff>\\s*<Text>Hallo Welt</Text>", d.Read(d.m_ServerDir, "InterneMails_Ausgang.xml"));
	}

	[Fact]
	public void SharePictureOrFile_AttachesIt_AndSendsItsContent()
	{
		Device d = MitDateien(out string Dir);
		// A shared image is listed under a generated name, Bild1.jpg, and leaves field 3 empty. A
		// shared PDF instead keeps its file name and also puts it into field 3.
		Assert.Contains("<3: >\nAnhang: Bild1.jpg\n[Senden]", d.Run($"share image/png {Dir}/b.png"));
		string Out = d.Run($"share application/pdf {Dir}/a.pdf", "press Senden");
		Assert.Contains("<3: a.pdf>\nAnhang: a.pdf", Out);
		Assert.Matches("<Name>a.pdf</Name>\\s*<Base64>UERG</Base64>", d.Read(d.m_ServerDir, "InterneMails_Ausgang.xml"));
	}

	[Fact]
	public void ShareUnreadable_PutsTheErrorTextIntoTheMail()
	{
		Device d = MitDateien(out string Dir);
		// A missing PDF and a missing PNG fail differently. The PDF yields the generic message,
		// while the image yields the bitmap message quoting a content URI rather than the local
		// path.
		Assert.Contains("<3: empfangene Daten konnten nicht interpretiert werden.>", d.Run($"share application/pdf {Dir}/fehlt.pdf"));
		Assert.Contains("<3: kann nicht als Bitmap geladen werden: \"content://device.documents/fehlt.png\">", d.Run($"share image/png {Dir}/fehlt.png"));
	}

	[Fact]
	public void ShareSeveral_AttachesAll()
	{
		Device d = MitDateien(out string Dir);
		Assert.Contains("Anhang: Bild1.jpg\nAnhang: Bild2.jpg\n[Senden]", d.Run($"share image/png {Dir}/b.png {Dir}/c.png"));
		// With a mixed PDF and PNG share the attachments keep their own names, whereas two images
		// alone are renamed Bild1.jpg and Bild2.jpg.
		Assert.Contains("Anhang: a.pdf\nAnhang: b.png\n[Senden]", d.Run($"share application/pdf {Dir}/a.pdf {Dir}/b.png"));
	}

	[Fact]
	public void DoActionInterneMail_OpensNewMailWithTextAndFiles()
	{
		string Out = new Device().Run("start de.belnera.MFMobil.DoActionMFMobil Befehl=InterneMail Hinweistext=Bitte ansehen Dateien=x.pdf;y.doc");
		// Hinweistext becomes the text in field 3, and Dateien is split at the semicolon into one
		// attachment line per name, in the given order.
		Assert.Contains("<3: Bitte ansehen>\nAnhang: x.pdf\nAnhang: y.doc\n[Senden]", Out);
	}

	[Fact]
	public void DoActionDocChat_ShowsOnlyTheMailsAboutThatFile_AndUnknownCommandSaysSo()
	{
		Device d = new Device().Doc("InterneMails.xml", "<Dokument><Mails><Mail><ID>1</ID><Betreff>Zu x</Betreff><Zeit>2026-12-13 09:30</Zeit><Dokument>x.pdf</Dokument></Mail>"
			+ "<Mail><ID>2</ID><Betreff>Sonst</Betreff><Zeit>2026-12-13 10:30</Zeit></Mail></Mails></Dokument>");
		string Out = d.Run("start de.belnera.MFMobil.DoActionMFMobil Befehl=InterneMailDocChat Dateien=x.pdf", "start de.belnera.MFMobil.DoActionMFMobil Befehl=Fax");
		// Only mail 1 carries a Dokument element matching x.pdf, so the chat page lists it alone.
		// The second start in the same Run checks that an unrecognised Befehl raises an alert
		// instead.
		Assert.Contains("== Doc-Chat: x.pdf\n[Neue Mail]\n2026-12-13 09:30 : Zu x\n", Out);
		Assert.DoesNotContain("Sonst", Out);
		Assert.Contains("ALERT Information: Unbekannter Befehl: Fax", Out);
	}

	[Fact]
	public void IMailNotification_TapOpensTheMailView()
	{
		Device d = new Device().Rechte("InterneMail").Server("InterneMails.xml", "<Dokument><Mails><Mail><ID>1</ID><Absender>Chef</Absender><Betreff>Urlaub</Betreff><Zeit>2026-12-13 09:30</Zeit></Mail></Mails></Dokument>");
		// run 1 executes job 1, the background update, which finds the server mail and posts
		// notification 101. tap 101 then opens the mail list.
		string Out = d.Run("start", "run 1", "tap 101");
		Assert.Contains("NOTIFICATION 101: Neue interne Mail von Chef: Urlaub (sound, vibration, light) [tap]", Out);
		Assert.Contains("> tap 101\n== Interne Mail\n[Neue Mail]\n2026-12-13 09:30 Chef: Urlaub", Out);
	}
}
