/*
 * Keeps the office call list. Each call is an XML element holding a time, a number and a name. The
 * calls sit in a list document on the device, which the update step replaces wholesale with the
 * server's file of the same name. The list page shows them newest first. A call's reference joins
 * its time and number, and the page compares it with the chosen reference to show the chosen line.
 * A separate helper finds customer names for a phone number by loading the server's customer list
 * and searching it with the "tel:" prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.XMLHelper;
using MFMobil.Anrufmonitor.DocView;
using MFMobil.Anrufmonitor.XMLElement;
using MFMobil.Base;
using MFMobil.Kunden.Base;
using Xamarin.Forms;

namespace MFMobil.Anrufmonitor.XMLElement
{
	/// <summary>One call to the office.</summary>
	public class XmlElementAnrufItem : XmlElementComposite, IWidgetListItem
	{
		/// <summary>
		/// Stored times must match this pattern exactly, parsed with the invariant culture, or
		/// sorting the list throws.
		/// </summary>
		public const string ZEITFORMAT = "yyyy-MM-dd HH:mm";
		public XmlElementDataValueString m_XmlZeit = new XmlElementDataValueString("Zeit");
		public XmlElementDataValueString m_XmlNummer = new XmlElementDataValueString("Nummer");
		public XmlElementDataValueString m_XmlName = new XmlElementDataValueString("Name");

		public XmlElementAnrufItem() : base("Anruf") { }

		/// <summary>
		/// bSave and Version are ignored, so loading and saving use the same three elements.
		/// </summary>
		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlZeit);
			AddXmlElement(m_XmlNummer);
			AddXmlElement(m_XmlName);
		}

		/// <summary>
		/// Two calls in the same minute from the same number get the same reference, and the view
		/// then marks the first of them.
		/// </summary>
		public string GetRef() { return m_XmlZeit.Value + "|" + m_XmlNummer.Value; }
		/// <summary>
		/// ParseExact throws a FormatException for a time that does not match ZEITFORMAT, and an
		/// ArgumentNullException for a missing one.
		/// </summary>
		public DateTime GetWidgetZeitpunkt() { return DateTime.ParseExact(m_XmlZeit.Value, ZEITFORMAT, CultureInfo.InvariantCulture); }
		public string GetText() { return CCommon.Concat(" ", m_XmlZeit.Value, m_XmlNummer.Value, m_XmlName.Value); }
		public CWidgetData GetWidgetData() { return new CWidgetData(GetText(), GetRef(), false, 0); }
	}
}

namespace MFMobil.Anrufmonitor.DocView
{
	/// <summary>
	/// Called at most once per list view, from its BehandleStart, after the first rows are shown,
	/// so GoTo can find them.
	/// </summary>
	public interface IAnruflistenWidgetStartApplicationWithData
	{
		void BehandleAnruflistenStart(CAnruflisteView pg);
	}

	/// <summary>The office calls (device document "Anrufliste.xml"; the server's file has the same shape).</summary>
	public class CAnruflisteDoc : CDocument
	{
		public const string DATEINAME = "Anrufliste.xml";
		public XmlElementList<XmlElementAnrufItem> m_Anrufe = new XmlElementList<XmlElementAnrufItem>("Anrufe", () => new XmlElementAnrufItem());
		/// <summary>
		/// Null when the list is opened from the start page or by the update step; BehandleStart
		/// then does nothing.
		/// </summary>
		internal readonly IAnruflistenWidgetStartApplicationWithData m_StartData;

		public CAnruflisteDoc(IAnruflistenWidgetStartApplicationWithData StartData = null) : base(DATEINAME)
		{
			m_StartData = StartData;
		}

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_Anrufe);
		}

		public override Page CreateView() { return new CAnruflisteView(this); }
	}

	public class CAnruflisteView : CListenView
	{
		readonly CAnruflisteDoc m_Doc;

		public CAnruflisteView(CAnruflisteDoc Doc) : base(Doc, "Anrufliste") { m_Doc = Doc; }

		protected override IEnumerable<(string Ref, string Text)> GetZeilen()
		{
			// OrderByDescending is stable, so calls within the same minute keep their document
			// order.
			return m_Doc.m_Anrufe.GetList().OrderByDescending(a => a.GetWidgetZeitpunkt()).Select(a => (a.GetRef(), a.GetText()));
		}

		protected override void BehandleStart() { m_Doc.m_StartData?.BehandleAnruflistenStart(this); }
	}
}

namespace MFMobil.Anrufmonitor.Base
{
	public static class GetKundenVonTelefonnummer
	{
		/// <summary>The customers with that number, read from the server (may block).</summary>
		public static CKundenZuTelefonnummerData GetData_CanBlock(string Telefonnummer)
		{
			CKundenZuTelefonnummerData Data = new CKundenZuTelefonnummerData();
			try
			{
				Data.m_Kundennamen.AddRange(CKundenListe.Lade().Suche("tel:" + Telefonnummer).Select(k => k.m_XmlName.Value));
			}
			catch( Exception Ex )
			{
				Data.Fehlermeldung = Ex.Message;
			}
			return Data;
		}
	}
}

namespace MFMobil.Anrufmonitor.Datenaktualisierung
{
	/// <summary>
	/// Has no Uebernehme override, so the server's call list replaces the device's list unchanged.
	/// </summary>
	public class CDatenaktualisierung_Anrufliste : CDatenaktualisierung_DateiContent<CAnruflisteDoc>
	{
		public override string GetTitel() { return "Anrufliste"; }
		protected override string GetServerDatei() { return CAnruflisteDoc.DATEINAME; }
		protected override CAnruflisteDoc CreateDoc() { return new CAnruflisteDoc(); }
		protected override CDatenstandInfo GetDatenstand() { return CInfoUeberDatenstand.Current.m_PropAnrufeBuero; }
	}
}
