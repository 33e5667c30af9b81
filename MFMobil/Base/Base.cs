/*
 * Holds the app's shared groundwork: device documents for the update interval and the data states,
 * and the generic step that copies a module's server file onto the device. It also holds the list
 * of update steps the user's rights allow, a base list page and the start page. An update step
 * opens the device document, loads the server text into a fresh one, lets the subclass compare the
 * two, saves the new one and stamps the module's data state. The list page reopens its document
 * each time it appears, rebuilds its rows and hands itself to the start data only on its first
 * appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.Pages;
using MFXGlobal.XMLHelper;
using MFMobileBase.Datenaktualisierung;
using MFMobileBase.Datenstände;
using WebServerBase.Assistenten;
using WebServerBase.Datenaktualisierung;
using WebServerBase.Zugriffsrechte;
using Xamarin.Forms;

namespace MFMobil.Base
{
	/// <summary>The minutes between two background data updates (device document).</summary>
	public class CDatenaktualisierungNetworkConfig : CDocument
	{
		public const int DEFAULT_MINUTEN = 60;
		public XmlElementDataValueInteger m_AktualisierungZeitspanneInMinuten = new XmlElementDataValueInteger("AktualisierungZeitspanneInMinuten", DEFAULT_MINUTEN);

		CDatenaktualisierungNetworkConfig() : base("NetworkConfig.xml") { }

		/// <summary>
		/// Each read creates and loads a new instance, blocking until it is open. A changed file is
		/// therefore seen on the next read, and two reads never share one instance.
		/// </summary>
		public static CDatenaktualisierungNetworkConfig Current
		{
			get
			{
				CDatenaktualisierungNetworkConfig Config = new CDatenaktualisierungNetworkConfig();
				Config.OnOpenDocument().Wait();
				return Config;
			}
		}

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_AktualisierungZeitspanneInMinuten);
		}
	}

	/// <summary>When each module's data last came from the server (device document).</summary>
	public class CInfoUeberDatenstand : CInfoUeberDatenstandBase
	{
		public CDatenstandInfo m_PropTermin = new CDatenstandInfo("Termin");
		public CDatenstandInfo m_PropAnrufeBuero = new CDatenstandInfo("AnrufeBuero");
		public CDatenstandInfo m_PropInterneMail = new CDatenstandInfo("InterneMail");
		public CDatenstandInfo m_PropBstPlaner = new CDatenstandInfo("BstPlaner");

		CInfoUeberDatenstand() : base("Datenstand.xml") { }

		/// <summary>
		/// Lazy loads the document once, on first use, and every later Current returns that same
		/// instance. In its default thread-safe mode, concurrent first calls also load only once.
		/// </summary>
		static readonly Lazy<CInfoUeberDatenstand> m_Current = new Lazy<CInfoUeberDatenstand>(() =>
		{
			CInfoUeberDatenstand Info = new CInfoUeberDatenstand();
			Info.OnOpenDocument().Wait();
			return Info;
		});
		public static CInfoUeberDatenstand Current { get { return m_Current.Value; } }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_PropTermin);
			AddXmlElement(m_PropAnrufeBuero);
			AddXmlElement(m_PropInterneMail);
			AddXmlElement(m_PropBstPlaner);
		}
	}

	/// <summary>Copies a module's server file into its device document and records the data state.</summary>
	public abstract class CDatenaktualisierung_DateiContent<TDoc> : CDatenaktualisierungBase where TDoc : CDocument
	{
		protected abstract string GetServerDatei();
		/// <summary>
		/// Aktualisiere calls this twice and treats the results as two separate documents, so it
		/// must return a new instance each time.
		/// </summary>
		protected abstract TDoc CreateDoc();
		protected abstract CDatenstandInfo GetDatenstand();

		/// <summary>Called with the device's document before and the server's after, before it is saved.</summary>
		protected virtual void Uebernehme(TDoc Alt, TDoc Neu) { }

		/// <summary>
		/// The device document is opened first so that Uebernehme still sees the old state. The new
		/// document is never opened; it holds only the server text and is then saved under the same
		/// device file, replacing the old one. If reading or parsing the server file throws,
		/// nothing is saved and the data state keeps its previous time.
		/// </summary>
		public override async System.Threading.Tasks.Task Aktualisiere()
		{
			TDoc Alt = CreateDoc();
			await Alt.OnOpenDocument();
			TDoc Neu = CreateDoc();
			Neu.LoadFromText(WebServerBase.CWebServer.LeseDatei(GetServerDatei()));
			Uebernehme(Alt, Neu);
			await Neu.OnSaveDocument();
			// The data state is stamped only after the save has completed.
			GetDatenstand().SetNow();
		}
	}

	public static class CMFMobilAktualisierungen
	{
		/// <summary>The updates of the modules the user has the right for.</summary>
		public static void AppendAlleMFMobilAktualisierungen(CAssistentSchritt_DatenaktualisierungBase AssistentSchritt, List<CDatenaktualisierungBase> Array, T_AktualisiereIndexDB AktualisiereIndexDB)
		{
			// Read once, so all four checks see the same rights.
			CZugangsrecht Recht = CZugangsrecht.Current;
			if( Recht.ZugangsInformation_Termine.m_MainZugang )
				Array.Add(new Termine.Datenaktualisierung.CDatenaktualisierung_DateiContent_Termin());
			if( Recht.ZugangsInformation_Anrufmonitor.m_MainZugang )
				Array.Add(new Anrufmonitor.Datenaktualisierung.CDatenaktualisierung_Anrufliste());
			if( Recht.ZugangsInformation_InterneMail.m_MainZugang )
				Array.Add(new InterneMail.Datenaktualisierung.CDatenaktualisierung_IMailGetNew());
			if( Recht.ZugangsInformation_BstPlaner.m_MainZugang )
				Array.Add(new BstPlaner.Datenaktualisierung.CDatenaktualisierung_DateiContent_BstPlaner());
		}
	}

	/// <summary>A page that lists a document's entries; the chosen one is shown above the list.</summary>
	public abstract class CListenView : PageBaseWithProgress
	{
		readonly CDocument m_Doc;
		readonly StackLayout m_Layout = new StackLayout();
		/// <summary>
		/// Protected so that subclasses can add controls, such as a button, above the chosen line
		/// and the rows.
		/// </summary>
		protected readonly StackLayout m_Kopf = new StackLayout();
		readonly Label m_Gewaehlt = new Label();
		readonly StackLayout m_Zeilen = new StackLayout();
		/// <summary>
		/// Null until GoTo is called; a null reference never matches a row.
		/// </summary>
		protected string m_GewaehltRef;
		bool m_StartBehandelt;

		protected CListenView(CDocument Doc, string Titel)
		{
			m_Doc = Doc;
			Title = Titel;
			m_Layout.Children.Add(m_Kopf);
			m_Layout.Children.Add(m_Gewaehlt);
			m_Layout.Children.Add(m_Zeilen);
			Content = new ScrollView { Content = m_Layout };
		}

		/// <summary>The rows: an entry's reference and its text, in the order shown.</summary>
		protected abstract IEnumerable<(string Ref, string Text)> GetZeilen();

		/// <summary>Hands the view to the start data, once, when it first shows the opened document.</summary>
		protected abstract void BehandleStart();

		/// <summary>
		/// The document is reopened, blocking, on every appearance, so returning from another page
		/// shows the current file. The start data is handled only once per view instance and only
		/// after the first Zeige, so a GoTo from the start handler finds filled rows.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			m_Doc.OnOpenDocument().Wait();
			Zeige();
			if( !m_StartBehandelt )
			{
				m_StartBehandelt = true;
				BehandleStart();
			}
		}

		/// <summary>
		/// A reference that matches no row clears the chosen line.
		/// </summary>
		public void GoTo(string ItemRef)
		{
			m_GewaehltRef = ItemRef;
			Zeige();
		}

		protected void Zeige()
		{
			// Rows are fetched once into a list, so GetZeilen runs only once per redraw even
			// though the rows are used twice.
			List<(string Ref, string Text)> Zeilen = GetZeilen().ToList();
			m_Zeilen.Children.Clear();
			foreach( var z in Zeilen )
				m_Zeilen.Children.Add(new Label { Text = z.Text });
			// With no match, FirstOrDefault returns the default tuple, whose Text is null, so the
			// chosen line becomes empty. The Ref null check keeps rows without a reference from
			// matching while m_GewaehltRef is still null.
			string Gewaehlt = Zeilen.FirstOrDefault(z => z.Ref != null && z.Ref == m_GewaehltRef).Text;
			m_Gewaehlt.Text = Gewaehlt == null ? "" : "Gewählt: " + Gewaehlt;
		}
	}

	/// <summary>A button of the start page: its title and the page it opens.</summary>
	public abstract class CMobilStartButtonInfo
	{
		public abstract string GetTitel();
		public abstract void OpenDocument(PageBaseWithProgress pg);

		/// <summary>
		/// CreateView is only called when the right exists, so no view is built without it. Without
		/// the right, the alert is shown on the main thread and is not awaited, and the method
		/// returns at once.
		/// </summary>
		protected static void OeffneMitZugangsrecht(PageBaseWithProgress pg, bool HabeZugangsrecht, string ProjektTitel, Func<Page> CreateView)
		{
			if( !HabeZugangsrecht )
			{
				Device.BeginInvokeOnMainThread(() => pg.DisplayAlert("Information", "Kein Zugang zu " + ProjektTitel, "OK"));
				return;
			}
			pg.StartNewPage(CreateView(), false);
		}
	}

	public class CMobilStartButtonInfo_Termine : CMobilStartButtonInfo
	{
		public override string GetTitel() { return "Termine"; }
		public override void OpenDocument(PageBaseWithProgress pg)
		{
			Termine.DocView.CTerminDoc Doc = new Termine.DocView.CTerminDoc();
			// Doc.CreateView is bound to this Doc, so the page shows the document whose rights
			// were checked.
			OeffneMitZugangsrecht(pg, Doc.HabeZugangsrecht(), Doc.GetProjektTitle(), Doc.CreateView);
		}
	}

	public class CMobilStartButtonInfo_InterneMail : CMobilStartButtonInfo
	{
		public override string GetTitel() { return "Interne Mail"; }
		public override void OpenDocument(PageBaseWithProgress pg) { pg.StartNewPage(new InterneMail.DocView.CInterneMailDoc().CreateView(), false); }
	}

	public class CMobilStartButtonInfo_Anrufliste : CMobilStartButtonInfo
	{
		public override string GetTitel() { return "Anrufliste"; }
		/// <summary>
		/// Opens the call list without a rights check and without start data.
		/// </summary>
		public override void OpenDocument(PageBaseWithProgress pg) { pg.StartNewPage(new Anrufmonitor.DocView.CAnruflisteDoc().CreateView(), false); }
	}

	public class CMobilStartButtonInfo_BstPlaner : CMobilStartButtonInfo
	{
		public override string GetTitel() { return "Baustellenplaner"; }
		public override void OpenDocument(PageBaseWithProgress pg)
		{
			BstPlaner.DocView.CBstPlanerDoc Doc = new BstPlaner.DocView.CBstPlanerDoc();
			OeffneMitZugangsrecht(pg, Doc.HabeZugangsrecht(), Doc.GetProjektTitle(), Doc.CreateView);
		}
	}

	public class CMobilStartButtonInfo_Kunden : CMobilStartButtonInfo
	{
		public override string GetTitel() { return "Kunden"; }
		public override void OpenDocument(PageBaseWithProgress pg) { pg.StartNewPage(new Kunden.PageKunden(GetSuche()), false); }
		/// <summary>
		/// An empty search lists every customer, because Suche matches names with IndexOf, which
		/// returns 0 for an empty string.
		/// </summary>
		protected virtual string GetSuche() { return ""; }
	}

	/// <summary>The customer page with a search already entered.</summary>
	public class CMobilStartButtonInfo_Kunden_MitSuche : CMobilStartButtonInfo_Kunden
	{
		readonly string m_Suche;
		public CMobilStartButtonInfo_Kunden_MitSuche(string Suche) { m_Suche = Suche; }
		protected override string GetSuche() { return m_Suche; }
	}

	public class PageStart : PageBaseWithProgress
	{
		public PageStart()
		{
			Title = "MF Mobil";
			StackLayout s = new StackLayout();
			CMobilStartButtonInfo[] Infos =
			{
				new CMobilStartButtonInfo_Termine(), new CMobilStartButtonInfo_InterneMail(), new CMobilStartButtonInfo_Anrufliste(),
				new CMobilStartButtonInfo_BstPlaner(), new CMobilStartButtonInfo_Kunden(),
			};
			// Each iteration captures its own Info, so every button opens its own module.
			foreach( CMobilStartButtonInfo Info in Infos )
				s.Children.Add(NewButton(Info.GetTitel(), () => Info.OpenDocument(this)));
			// This extra button appears only when the platform reports that it supports it.
			if( SpecialFeatures.CSpecialFeatures.Current.HasAnrufmonitorHandy() )
				s.Children.Add(NewButton("Anrufliste Handy", () => SpecialFeatures.CSpecialFeatures.Current.ShowAnrufmonitorHandy(this)));
			s.Children.Add(NewButton("Beenden", () => SpecialFeatures.CSpecialFeatures.Current.CloseApp()));
			Content = s;
		}

		static Button NewButton(string Text, Action OnClick)
		{
			Button b = new Button { Text = Text };
			b.Clicked += (o, e) => OnClick();
			return b;
		}
	}
}
