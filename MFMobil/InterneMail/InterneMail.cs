/*
 * Handles internal mail. Received mails sit in a device document that is replaced by the server's
 * file of the same name. During that update, mail IDs absent from the old device document each
 * raise a notification. The list page shows mails newest first and can narrow them to one
 * document's mails. The new-mail page gathers the recipient, subject, text and attachments, taken
 * from another app's shared data or from file names. Sending appends the mail as XML to a separate
 * outbox file on the server by reading and rewriting that whole file. The device document is never
 * changed by sending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.Pages;
using MFXGlobal.XMLHelper;
using MFMobil.Base;
using MFMobil.InterneMail.Base;
using MFMobil.InterneMail.DocView;
using MFMobil.InterneMail.XMLElement;
using Xamarin.Forms;

namespace MFMobil.InterneMail.Base
{
	public class CReceivedFileData
	{
		public string m_Base64;
		public string m_Name;
		public CReceivedFileData(string Base64, string Name) { m_Base64 = Base64; m_Name = Name; }
	}

	public class CReceivedGrafikData
	{
		public string m_Base64;
		public string m_Extension;
		/// <summary>
		/// Holds only an extension; the new-mail page builds the attachment's name from it.
		/// </summary>
		public CReceivedGrafikData(string Base64, string Extension) { m_Base64 = Base64; m_Extension = Extension; }
	}

	/// <summary>What another app shared for a new mail.</summary>
	public class CReceivedDataForNewInterneMail
	{
		public string m_Text;
		public List<CReceivedFileData> m_Dateien = new List<CReceivedFileData>();
		public List<CReceivedGrafikData> m_Grafiken = new List<CReceivedGrafikData>();
	}
}

namespace MFMobil.InterneMail.XMLElement
{
	public class XmlElementAnhang : XmlElementComposite
	{
		public XmlElementDataValueString m_XmlName = new XmlElementDataValueString("Name");
		/// <summary>
		/// Null for attachments added only by file name.
		/// </summary>
		public XmlElementDataValueString m_XmlBase64 = new XmlElementDataValueString("Base64");

		public XmlElementAnhang() : base("Anhang") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlName);
			AddXmlElement(m_XmlBase64);
		}
	}

	/// <summary>One mail.</summary>
	public class XmlElementInterneMailItem : XmlElementComposite, IWidgetListItem
	{
		/// <summary>
		/// Sende writes the time with this same pattern, so sent and received times parse alike.
		/// </summary>
		public const string ZEITFORMAT = "yyyy-MM-dd HH:mm";
		public XmlElementDataValueString m_XmlID = new XmlElementDataValueString("ID");
		public XmlElementDataValueString m_XmlAbsender = new XmlElementDataValueString("Absender");
		public XmlElementDataValueString m_XmlEmpfaenger = new XmlElementDataValueString("Empfaenger");
		public XmlElementDataValueString m_XmlBetreff = new XmlElementDataValueString("Betreff");
		public XmlElementDataValueString m_XmlText = new XmlElementDataValueString("Text");
		public XmlElementDataValueString m_XmlZeit = new XmlElementDataValueString("Zeit");
		public XmlElementDataValueString m_XmlDokument = new XmlElementDataValueString("Dokument");
		/// <summary>
		/// Attachments are saved nested inside their mail element.
		/// </summary>
		public XmlElementList<XmlElementAnhang> m_Anhaenge = new XmlElementList<XmlElementAnhang>("Anhaenge", () => new XmlElementAnhang());

		public XmlElementInterneMailItem() : base("Mail") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_XmlID);
			AddXmlElement(m_XmlAbsender);
			AddXmlElement(m_XmlEmpfaenger);
			AddXmlElement(m_XmlBetreff);
			AddXmlElement(m_XmlText);
			AddXmlElement(m_XmlZeit);
			AddXmlElement(m_XmlDokument);
			AddXmlElement(m_Anhaenge);
		}

		/// <summary>
		/// Throws for a time that does not match ZEITFORMAT, which also breaks the view's sorting.
		/// </summary>
		public DateTime GetWidgetZeitpunkt() { return DateTime.ParseExact(m_XmlZeit.Value, ZEITFORMAT, CultureInfo.InvariantCulture); }
		/// <summary>
		/// The sender carries a trailing colon to separate it from the subject.
		/// </summary>
		public string GetText() { return CCommon.Concat(" ", m_XmlZeit.Value, m_XmlAbsender.Value + ":", m_XmlBetreff.Value); }
		/// <summary>
		/// The ID is the reference, the same value the list view uses for its rows, so GoTo with it
		/// marks that mail.
		/// </summary>
		public CWidgetData GetWidgetData() { return new CWidgetData(GetText(), m_XmlID.Value, false, 0); }
	}
}

namespace MFMobil.InterneMail.DocView
{
	public interface IInterneMailWidgetStartApplicationWithData
	{
		void BehandleInterneMailStart(CInterneMailView pg);
	}

	/// <summary>The received mails (device document "InterneMails.xml"; the server's file has the same shape).</summary>
	public class CInterneMailDoc : CDocument
	{
		public const string DATEINAME = "InterneMails.xml";
		/// <summary>
		/// Only Sende writes this server file, and it is never loaded into the device document.
		/// </summary>
		public const string SERVER_AUSGANG = "InterneMails_Ausgang.xml";
		public XmlElementList<XmlElementInterneMailItem> m_InterneMails = new XmlElementList<XmlElementInterneMailItem>("Mails", () => new XmlElementInterneMailItem());
		internal readonly IInterneMailWidgetStartApplicationWithData m_StartData;

		public CInterneMailDoc(IInterneMailWidgetStartApplicationWithData StartData = null) : base(DATEINAME)
		{
			m_StartData = StartData;
		}

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_InterneMails);
		}

		public override Page CreateView() { return new CInterneMailView(this); }
	}

	public class CInterneMailView : CListenView
	{
		public readonly CInterneMailDoc m_InterneMailDoc;
		/// <summary>
		/// Null shows all mails; ChangeToDocChatMode sets a file name.
		/// </summary>
		string m_DocChatDatei;

		public CInterneMailView(CInterneMailDoc Doc) : base(Doc, "Interne Mail")
		{
			m_InterneMailDoc = Doc;
			Button Neu = new Button { Text = "Neue Mail" };
			Neu.Clicked += (o, e) => OnNeu(o, e, null, null);
			m_Kopf.Children.Add(Neu);
		}

		protected override IEnumerable<(string Ref, string Text)> GetZeilen()
		{
			// In doc-chat mode only mails whose Dokument equals the file name are listed. Each row
			// has the header line, then the mail text.
			return m_InterneMailDoc.m_InterneMails.GetList().Where(m => m_DocChatDatei == null || m.m_XmlDokument.Value == m_DocChatDatei)
				.OrderByDescending(m => m.GetWidgetZeitpunkt()).Select(m => (m.m_XmlID.Value, m.GetText() + "\n" + m.m_XmlText.Value));
		}

		protected override void BehandleStart() { m_InterneMailDoc.m_StartData?.BehandleInterneMailStart(this); }

		/// <summary>
		/// Public so that a start handler can open a new mail with shared data or file names. The
		/// current doc-chat file is passed on, so the new mail belongs to that document.
		/// </summary>
		public void OnNeu(object sender, EventArgs e, CReceivedDataForNewInterneMail EmpfangeneDaten, List<string> Dateinamen)
		{
			StartNewPage(new CInterneMailView_CreateNew(this, m_InterneMailDoc, null, EmpfangeneDaten, m_DocChatDatei, Dateinamen), true);
		}

		/// <summary>Only the mails about that document.</summary>
		public void ChangeToDocChatMode(string Dateiname)
		{
			m_DocChatDatei = Dateiname;
			Title = "Doc-Chat: " + Dateiname;
			Zeige();
		}
	}

	/// <summary>A new mail: recipient, subject, text and the attachments; sending puts it on the server.</summary>
	public class CInterneMailView_CreateNew : PageBaseWithProgress
	{
		readonly List<XmlElementAnhang> m_Anhaenge = new List<XmlElementAnhang>();
		readonly string m_Dokument;

		/// <summary>
		/// The text parameter and the shared text are joined by a newline. Shared files keep their
		/// own names. Shared pictures are numbered in order, so two pictures with the extensions
		/// jpg and png become "Bild1.jpg" and "Bild2.png". File names add attachments without
		/// content, and a null name list counts as empty. The attachment labels are built once,
		/// here.
		/// </summary>
		public CInterneMailView_CreateNew(CInterneMailView Parent, CInterneMailDoc Doc, string Text, CReceivedDataForNewInterneMail EmpfangeneDaten, string Dokument, List<string> Dateinamen)
		{
			Title = "Neue interne Mail";
			m_Dokument = Dokument;
			if( EmpfangeneDaten != null )
			{
				Text = CCommon.Concat("\n", Text, EmpfangeneDaten.m_Text);
				foreach( CReceivedFileData f in EmpfangeneDaten.m_Dateien )
					AddAnhang(f.m_Name, f.m_Base64);
				for( int i = 0; i < EmpfangeneDaten.m_Grafiken.Count; i++ )
					AddAnhang(string.Format("Bild{0}.{1}", i + 1, EmpfangeneDaten.m_Grafiken[i].m_Extension), EmpfangeneDaten.m_Grafiken[i].m_Base64);
			}
			foreach( string Name in Dateinamen ?? new List<string>() )
				AddAnhang(Name, null);

			Entry Empfaenger = new Entry { Placeholder = "Empfänger" };
			Entry Betreff = new Entry { Placeholder = "Betreff" };
			Editor Nachricht = new Editor { Text = Text };
			Button Senden = new Button { Text = "Senden" };
			// The page closes only after Sende returns; if Sende throws, PopAsync is skipped.
			Senden.Clicked += async (o, e) =>
			{
				Sende(Empfaenger.Text, Betreff.Text, Nachricht.Text);
				await Navigation.PopAsync();
			};
			StackLayout s = new StackLayout { Children = { Empfaenger, Betreff, Nachricht } };
			foreach( XmlElementAnhang a in m_Anhaenge )
				s.Children.Add(new Label { Text = "Anhang: " + a.m_XmlName.Value });
			s.Children.Add(Senden);
			Content = new ScrollView { Content = s };
		}

		void AddAnhang(string Name, string Base64)
		{
			XmlElementAnhang a = new XmlElementAnhang();
			a.m_XmlName.Value = Name;
			a.m_XmlBase64.Value = Base64;
			m_Anhaenge.Add(a);
		}

		void Sende(string Empfaenger, string Betreff, string Text)
		{
			XmlElementInterneMailItem Mail = new XmlElementInterneMailItem();
			// A new GUID gives each sent mail its own ID.
			Mail.m_XmlID.Value = Guid.NewGuid().ToString();
			Mail.m_XmlEmpfaenger.Value = Empfaenger;
			Mail.m_XmlBetreff.Value = Betreff;
			Mail.m_XmlText.Value = Text;
			Mail.m_XmlZeit.Value = DateTime.Now.ToString(XmlElementInterneMailItem.ZEITFORMAT, CultureInfo.InvariantCulture);
			Mail.m_XmlDokument.Value = m_Dokument;
			// The same attachment elements collected by this page are added to the mail.
			Mail.m_Anhaenge.GetList().AddRange(m_Anhaenge);

			XElement Ausgang;
			// Only a missing outbox file starts a new "Ausgang" root. Other read or parse errors
			// propagate and nothing is written.
			try
			{
				Ausgang = XElement.Parse(WebServerBase.CWebServer.LeseDatei(CInterneMailDoc.SERVER_AUSGANG));
			}
			catch( System.IO.FileNotFoundException )
			{
				Ausgang = new XElement("Ausgang");
			}
			Ausgang.Add(Mail.ToXml());
			// The whole outbox, with the new mail last, overwrites the server file.
			WebServerBase.CWebServer.SchreibeDatei(CInterneMailDoc.SERVER_AUSGANG, Ausgang.ToString());
		}
	}
}

namespace MFMobil.InterneMail.Datenaktualisierung
{
	/// <summary>Copies the server's mails to the device and announces the ones the device didn't have.</summary>
	public class CDatenaktualisierung_IMailGetNew : CDatenaktualisierung_DateiContent<CInterneMailDoc>
	{
		public override string GetTitel() { return "Interne Mail"; }
		protected override string GetServerDatei() { return CInterneMailDoc.DATEINAME; }
		protected override CInterneMailDoc CreateDoc() { return new CInterneMailDoc(); }
		protected override CDatenstandInfo GetDatenstand() { return CInfoUeberDatenstand.Current.m_PropInterneMail; }

		/// <summary>
		/// The known IDs come from the device document before it is overwritten. If the device has
		/// A and B and the server has A, B and C, one notification is raised, for C. When the
		/// device document is still empty, every server mail raises one.
		/// </summary>
		protected override void Uebernehme(CInterneMailDoc Alt, CInterneMailDoc Neu)
		{
			HashSet<string> Bekannt = new HashSet<string>(Alt.m_InterneMails.GetList().Select(m => m.m_XmlID.Value));
			foreach( XmlElementInterneMailItem m in Neu.m_InterneMails.GetList().Where(m => !Bekannt.Contains(m.m_XmlID.Value)) )
				SpecialFeatures.CSpecialFeatures.Current.DoNotifyIMail("Neue interne Mail von " + m.m_XmlAbsender.Value, m.m_XmlBetreff.Value);
		}
	}
}
