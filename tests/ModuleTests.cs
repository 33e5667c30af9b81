/*
 * Exercises the customer lookup, the call list and the site planner, using KUNDEN as the shared
 * server customer file. The number search is reached both through a StarteKundeMitTelNr start and
 * through a Kundensuche content query that needs a permission. The name search goes through the
 * Kunden screen.
 */
using Xunit;

public class ModuleTests
{
	/// <summary>
	/// Müller GmbH holds two numbers separated by a semicolon and Schmidt writes 0711-123. A search
	/// for 0711 123 or 0711/123 must therefore ignore separators and check each listed number,
	/// while Bauer matches neither.
	/// </summary>
	const string KUNDEN = "<Dokument><Kunden><Kunde><Name>Müller GmbH</Name><Telefon>0711 123;0170 999</Telefon></Kunde><Kunde><Name>Schmidt</Name><Telefon>0711-123</Telefon></Kunde>"
		+ "<Kunde><Name>Bauer</Name><Telefon>089 1</Telefon></Kunde></Kunden></Dokument>";

	[Fact]
	public void StarteKundeMitTelNr_ListsTheCustomersWithThatNumber()
	{
		Device d = new Device().Server("Kunden.xml", KUNDEN);
		string Out = d.Run("start de.belnera.MFMobil.StarteKundeMitTelNr TelNr=0711/123", "start de.belnera.MFMobil.StarteKundeMitTelNr TelNr=555");
		Assert.Contains("== Kunden\n<1: tel:0711/123>\n[Suchen]\nMüller GmbH 0711 123;0170 999\nSchmidt 0711-123\n", Out);
		Assert.Contains("<1: tel:555>\n[Suchen]\nKeine Kunden gefunden", Out);
	}

	[Fact]
	public void KundenSearch_ByName()
	{
		Device d = new Device().Server("Kunden.xml", KUNDEN);
		Assert.Contains("[Suchen]\nBauer 089 1\n", d.Run("start", "press Kunden", "enter 1 bau", "press Suchen"));
	}

	[Fact]
	public void Kundensuche_GivesTheNames_OrWhyNot()
	{
		const string RECHT = "grant de.belnera.MFMobil.permission.KUNDENSUCHE";
		Device d = new Device();
		// Without the grant the query is refused outright. With the grant but no Kunden.xml on the
		// server, it still returns one row, carrying an empty name list and the error text.
		Assert.Contains("> query de.belnera.MFMobil.Kundensuche 0711 123\nerror: Permission Denial", d.Run("query de.belnera.MFMobil.Kundensuche 0711 123"));
		Assert.Contains("rows: 1\n_kndnamen=; _error=Datei Kunden.xml nicht auf dem Server", d.Run(RECHT, "query de.belnera.MFMobil.Kundensuche 0711 123"));
		d.Server("Kunden.xml", KUNDEN);
		Assert.Contains("rows: 1\n_kndnamen=Müller GmbH, Schmidt; _error=\n", d.Run(RECHT, "query de.belnera.MFMobil.Kundensuche 0711 123"));
		// A number nobody has gives one row with both columns empty, not zero rows.
		Assert.Contains("rows: 1\n_kndnamen=; _error=\n", d.Run(RECHT, "query de.belnera.MFMobil.Kundensuche 0000"));
	}

	[Fact]
	public void Anrufliste_And_BstPlaner_FromTheStartPage()
	{
		Device d = new Device().Rechte("BstPlaner")
			.Doc("Anrufliste.xml", "<Dokument><Anrufe><Anruf><Zeit>2026-12-13 09:30</Zeit><Nummer>0711</Nummer></Anruf><Anruf><Zeit>2026-12-14 09:30</Zeit><Nummer>089</Nummer></Anruf></Anrufe></Dokument>")
			.Doc("BstPlaner.xml", "<Dokument><Eintraege><Eintrag><Datum>16.12.2026</Datum><Baustelle>B</Baustelle><Text>Y</Text></Eintrag><Eintrag><Datum>15.12.2026</Datum><Baustelle>A</Baustelle><Text>X</Text></Eintrag></Eintraege></Dokument>");
		string Out = d.Run("start", "press Anrufliste", "back", "press Baustellenplaner");
		// The call list is shown newest first and the planner earliest date first, although both
		// files hold them in the opposite order.
		Assert.Contains("== Anrufliste\n2026-12-14 09:30 089\n2026-12-13 09:30 0711\n", Out);
		Assert.Contains("== Baustellenplaner\n15.12.2026 A: X\n16.12.2026 B: Y\n", Out);
		// A fresh Device has no BstPlaner right, so the button only raises an alert.
		Assert.Contains("ALERT Information: Kein Zugang zu MF Baustellenplaner", new Device().Run("start", "press Baustellenplaner"));
	}
}
