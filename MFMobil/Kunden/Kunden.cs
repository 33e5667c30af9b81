/*
 * Looks up customers. The list is never kept on the device: each Lade reads the server's
 * Kunden.xml into a fresh document. Suche filters that list by a name substring or, with the
 * "tel:" prefix, by phone digits. The page reloads and searches when it appears, on Enter and on
 * its button. The call-list helper uses the same search to find names for a number.
 */
using System.Collections.Generic;
using System.Linq;
using MFXGlobal.DocView;
using MFXGlobal.Pages;
using MFXGlobal.XMLHelper;
using MFMobil.Kunden.Base;
using Xamarin.Forms;

namespace MFMobil.Kunden.Base
{
	public class XmlElementKunde : XmlElementComposite
	{
		public XmlElementDataValueString m_XmlName = new XmlElementDataValueString("Name");
		/// <summary>The phone numbers, ';'-separated.</summary>
		public XmlElementDataValueString m_XmlTelefon = new XmlElementDataValueString("Telefon");

		public XmlElementKunde() : base("Kunde") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlName);
			AddXmlElement(m_XmlTelefon);
		}
	}

	/// <summary>The customers; they stay on the server ("Kunden.xml").</summary>
	public class CKundenListe : CDocument
	{
		public const string DATEINAME = "Kunden.xml";
		public XmlElementList<XmlElementKunde> m_Kunden = new XmlElementList<XmlElementKunde>("Kunden", () => new XmlElementKunde());

		/// <summary>
		/// Private, so a list can only be obtained through Lade.
		/// </summary>
		CKundenListe() : base(DATEINAME) { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_Kunden);
		}

		/// <summary>
		/// Reads the server file on every call; nothing is cached between calls.
		/// </summary>
		public static CKundenListe Lade()
		{
			CKundenListe Liste = new CKundenListe();
			Liste.LoadFromText(WebServerBase.CWebServer.LeseDatei(DATEINAME));
			return Liste;
		}

		/// <summary>
		/// Null becomes an empty string; char.IsDigit also accepts non-Latin decimal digits.
		/// </summary>
		static string NurZiffern(string s) { return new string((s ?? "").Where(char.IsDigit).ToArray()); }

		/// <summary>"tel:" and a number searches the phone numbers (digits only), other text the names.</summary>
		public List<XmlElementKunde> Suche(string Suche)
		{
			// Trimming happens before the prefix check, so leading spaces still allow a phone
			// search. The prefix check is case-sensitive, so "TEL:" searches the names.
			Suche = (Suche ?? "").Trim();
			if( Suche.StartsWith("tel:") )
			{
				string Nummer = NurZiffern(Suche.Substring(4));
				// Each ';'-separated number is reduced to digits and must equal the searched
				// digits exactly, so a number written with a country prefix doesn't match one
				// written without. A search without digits finds nobody.
				return m_Kunden.GetList().Where(k => Nummer.Length > 0 && (k.m_XmlTelefon.Value ?? "").Split(';').Any(t => NurZiffern(t) == Nummer)).ToList();
			}
			// The name match is a case-insensitive substring test, and an empty search matches
			// every customer.
			return m_Kunden.GetList().Where(k => (k.m_XmlName.Value ?? "").IndexOf(Suche, System.StringComparison.OrdinalIgnoreCase) >= 0).ToList();
		}
	}

	public class CKundenZuTelefonnummerData
	{
		public List<string> m_Kundennamen = new List<string>();
		/// <summary>
		/// An empty string means the lookup raised no error.
		/// </summary>
		public string Fehlermeldung = "";

		public string GetKundennamen() { return string.Join(", ", m_Kundennamen); }
	}
}

namespace MFMobil.Kunden
{
	/// <summary>The customers that the search finds.</summary>
	public class PageKunden : PageBaseWithProgress
	{
		readonly Entry m_Suche;
		readonly StackLayout m_Zeilen = new StackLayout();

		public PageKunden(string Suche)
		{
			Title = "Kunden";
			m_Suche = new Entry { Text = Suche, Placeholder = "Suche" };
			// Completed fires when the user confirms the entry, for example with Enter.
			m_Suche.Completed += (o, e) => Zeige();
			Button Suchen = new Button { Text = "Suchen" };
			Suchen.Clicked += (o, e) => Zeige();
			Content = new ScrollView { Content = new StackLayout { Children = { m_Suche, Suchen, m_Zeilen } } };
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Zeige();
		}

		void Zeige()
		{
			// Clearing first makes each search replace the previous rows.
			m_Zeilen.Children.Clear();
			try
			{
				List<XmlElementKunde> Gefunden = CKundenListe.Lade().Suche(m_Suche.Text);
				foreach( XmlElementKunde k in Gefunden )
					m_Zeilen.Children.Add(new Label { Text = k.m_XmlName.Value + " " + k.m_XmlTelefon.Value });
				if( Gefunden.Count == 0 )
					m_Zeilen.Children.Add(new Label { Text = "Keine Kunden gefunden" });
			}
			catch( System.IO.IOException Ex )
			{
				m_Zeilen.Children.Add(new Label { Text = Ex.Message });
			}
		}
	}
}
