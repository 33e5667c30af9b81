/*
 * Handles the site plan. Each entry has a date, a site and a text, and all entries sit in a device
 * document that the update step replaces wholesale with the server's file of the same name. The
 * list page shows the entries by date and uses each entry's ID as its row reference, so GoTo with
 * an ID marks that entry. A widget helper opens the same device document and returns the entries
 * of a date range as widget rows, still sorted by date. Both sorting and range filtering parse
 * every entry's date string again each time.
 */
using System.Collections.Generic;
using System.Linq;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.XMLHelper;
using MFMobil.Base;
using MFMobil.BstPlaner.DocView;
using WebServerBase.Zugriffsrechte;
using Xamarin.Forms;

namespace MFMobil.BstPlaner.DocView
{
	public interface IBstPlanerWidgetStartApplicationWithData
	{
		void BehandleBstPlanerStart(CBstPlanerView pg);
	}

	/// <summary>One day on one site: who works there (may have several lines).</summary>
	public class XmlElementBstPlanerEintrag : XmlElementComposite
	{
		public XmlElementDataValueString m_XmlID = new XmlElementDataValueString("ID");
		public XmlElementDataValueString m_XmlDatum = new XmlElementDataValueString("Datum");
		public XmlElementDataValueString m_XmlBaustelle = new XmlElementDataValueString("Baustelle");
		public XmlElementDataValueString m_XmlText = new XmlElementDataValueString("Text");

		public XmlElementBstPlanerEintrag() : base("Eintrag") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlID);
			AddXmlElement(m_XmlDatum);
			AddXmlElement(m_XmlBaustelle);
			AddXmlElement(m_XmlText);
		}

		/// <summary>
		/// The date is parsed anew on every call; the range filter in GetData calls this twice per
		/// entry.
		/// </summary>
		public T_Datum GetDatum() { return T_Datum.Parse(m_XmlDatum.Value); }
		/// <summary>
		/// Row text is the date, the site and a colon before the text, with the text's line breaks
		/// kept.
		/// </summary>
		public string GetText() { return m_XmlDatum.Value + " " + m_XmlBaustelle.Value + ": " + m_XmlText.Value; }
	}

	/// <summary>The plan (device document "BstPlaner.xml"; the server's file has the same shape).</summary>
	public class CBstPlanerDoc : CDocument
	{
		public const string DATEINAME = "BstPlaner.xml";
		public XmlElementList<XmlElementBstPlanerEintrag> m_Eintraege = new XmlElementList<XmlElementBstPlanerEintrag>("Eintraege", () => new XmlElementBstPlanerEintrag());
		/// <summary>
		/// Null unless a start handler was passed; the view's BehandleStart then does nothing.
		/// </summary>
		internal readonly IBstPlanerWidgetStartApplicationWithData m_StartData;

		public CBstPlanerDoc(IBstPlanerWidgetStartApplicationWithData StartData = null) : base(DATEINAME)
		{
			m_StartData = StartData;
		}

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_Eintraege);
		}

		/// <summary>
		/// Read from the current rights on each call and not stored with the document.
		/// </summary>
		public bool HabeZugangsrecht() { return CZugangsrecht.Current.ZugangsInformation_BstPlaner.m_MainZugang; }
		public string GetProjektTitle() { return "MF Baustellenplaner"; }
		public override Page CreateView() { return new CBstPlanerView(this); }
		/// <summary>
		/// OrderBy is stable, so entries with the same date keep their document order.
		/// </summary>
		internal IEnumerable<XmlElementBstPlanerEintrag> GetSortiert() { return m_Eintraege.GetList().OrderBy(e => e.GetDatum()); }
	}

	public class CBstPlanerView : CListenView
	{
		readonly CBstPlanerDoc m_Doc;

		public CBstPlanerView(CBstPlanerDoc Doc) : base(Doc, "Baustellenplaner") { m_Doc = Doc; }

		protected override IEnumerable<(string Ref, string Text)> GetZeilen()
		{
			// The ID is the row reference, matching the reference that GetData puts into each
			// widget row.
			return m_Doc.GetSortiert().Select(e => (e.m_XmlID.Value, e.GetText()));
		}

		protected override void BehandleStart() { m_Doc.m_StartData?.BehandleBstPlanerStart(this); }
	}
}

namespace MFMobil.BstPlaner.Base
{
	public static class CBstPlanerWidgetHelper
	{
		/// <summary>The plan's entries of the range, by date.</summary>
		public static List<CWidgetData> GetData(T_Datum Von, T_Datum Bis)
		{
			CBstPlanerDoc Doc = new CBstPlanerDoc();
			Doc.OnOpenDocument().Wait();
			return Doc.GetSortiert().Where(e => e.GetDatum() >= Von && e.GetDatum() <= Bis).Select(e => new CWidgetData(e.GetText(), e.m_XmlID.Value, false, 0)).ToList();
		}
	}
}

namespace MFMobil.BstPlaner.Datenaktualisierung
{
	/// <summary>
	/// Has no Uebernehme override, so the server's plan replaces the device's plan unchanged.
	/// </summary>
	public class CDatenaktualisierung_DateiContent_BstPlaner : CDatenaktualisierung_DateiContent<CBstPlanerDoc>
	{
		public override string GetTitel() { return "Baustellenplaner"; }
		protected override string GetServerDatei() { return CBstPlanerDoc.DATEINAME; }
		protected override CBstPlanerDoc CreateDoc() { return new CBstPlanerDoc(); }
		protected override CDatenstandInfo GetDatenstand() { return CInfoUeberDatenstand.Current.m_PropBstPlaner; }
	}
}
