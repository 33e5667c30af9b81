// Small working replacement for the maker's library MFXGlobal: tracing, start data, dates and times, widget data,
// persisted XML values and documents (one XML file each in the Personal folder), base pages and the frame pages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;

namespace MFXGlobal
{
	public class CObject
	{
		public static void ASSERT(bool bOK)
		{
			if( !bOK )
				TraceDebug("ASSERT fehlgeschlagen");
		}

		public static void TraceDebug(string Text)
		{
			System.Diagnostics.Trace.WriteLine(Text);
		}
	}
}

namespace MFXGlobal.Base
{
	using MFXGlobal.Pages;

	public abstract class CStartApplicationWithData
	{
		public abstract void BehandleStart(PageBaseWithProgress pg);
	}

	/// <summary>A command that another app hands to MF Mobil: InterneMail, InterneMailDocChat or Terminnotiz.</summary>
	public abstract class CStartApplicationWithData_ViaMFMobilBase : CStartApplicationWithData
	{
		protected string m_Befehl;
		protected string m_Hinweistext;
		protected string m_Dateien;

		public CStartApplicationWithData_ViaMFMobilBase(string _Befehl, string _Hinweistext, string _Dateien)
		{
			m_Befehl = _Befehl;
			m_Hinweistext = _Hinweistext;
			m_Dateien = _Dateien;
		}

		public override void BehandleStart(PageBaseWithProgress pg)
		{
			BehandleStartViaMFMobil(pg);
		}

		public void BehandleStartViaMFMobil(PageBaseWithProgress pg)
		{
			switch( m_Befehl )
			{
				case "InterneMail": OnInterneMail(pg); break;
				case "InterneMailDocChat": OnInterneMailDocChat(pg); break;
				case "Terminnotiz": OnTerminnotiz(pg); break;
				default:
					Device.BeginInvokeOnMainThread(() => pg.DisplayAlert("Information", "Unbekannter Befehl: " + m_Befehl, "OK"));
					break;
			}
		}

		protected abstract void OnInterneMail(PageBaseWithProgress pg);
		protected abstract void OnInterneMailDocChat(PageBaseWithProgress pg);
		protected abstract void OnTerminnotiz(PageBaseWithProgress pg);
	}

	public static class CCommon
	{
		/// <summary>Joins the parts that are not empty.</summary>
		public static string Concat(string Trenner, params string[] Teile)
		{
			return string.Join(Trenner, Teile.Where(t => !string.IsNullOrEmpty(t)));
		}
	}

	public struct T_Datum : IComparable<T_Datum>
	{
		public readonly DateTime m_Datum;

		public T_Datum(DateTime dt) { m_Datum = dt.Date; }
		public T_Datum(int Jahr, int Monat, int Tag) { m_Datum = new DateTime(Jahr, Monat, Tag); }

		public static T_Datum Now { get { return new T_Datum(DateTime.Today); } }
		public T_Datum AddDays(int Tage) { return new T_Datum(m_Datum.AddDays(Tage)); }
		public int CompareTo(T_Datum other) { return m_Datum.CompareTo(other.m_Datum); }
		public static bool operator <=(T_Datum a, T_Datum b) { return a.m_Datum <= b.m_Datum; }
		public static bool operator >=(T_Datum a, T_Datum b) { return a.m_Datum >= b.m_Datum; }
		public override string ToString() { return m_Datum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture); }

		public static T_Datum Parse(string s) { return new T_Datum(DateTime.ParseExact(s, "dd.MM.yyyy", CultureInfo.InvariantCulture)); }
	}

	public struct T_Zeit
	{
		public readonly TimeSpan m_Zeit;

		public T_Zeit(int Stunde, int Minute, int Sekunde) { m_Zeit = new TimeSpan(Stunde, Minute, Sekunde); }
		public override string ToString() { return m_Zeit.ToString(@"hh\:mm", CultureInfo.InvariantCulture); }

		public static T_Zeit Parse(string s) { TimeSpan t = TimeSpan.ParseExact(s, @"hh\:mm", CultureInfo.InvariantCulture); return new T_Zeit(t.Hours, t.Minutes, 0); }
	}

	public static class CZeitstempelHelper
	{
		public static DateTime GetFromDateTime(T_Datum Datum, T_Zeit Zeit)
		{
			return DateTime.SpecifyKind(Datum.m_Datum + Zeit.m_Zeit, DateTimeKind.Local);
		}
	}

	public class CZeitbereich
	{
		public T_Datum m_Von;
		public T_Datum m_Bis;

		/// <summary>From today to the same day next month.</summary>
		public static CZeitbereich NaechsterMonat()
		{
			return new CZeitbereich { m_Von = T_Datum.Now, m_Bis = new T_Datum(DateTime.Today.AddMonths(1)) };
		}
	}

	/// <summary>When a module's data last came from the server.</summary>
	public class CDatenstandInfo : MFXGlobal.XMLHelper.XmlElementDataValueString
	{
		public CDatenstandInfo(string Name) : base(Name) { }

		public void SetNow() { Value = DateTime.Now.ToString("dd.MM.yy HH:mm", CultureInfo.InvariantCulture); }
		public override string ToString() { return string.IsNullOrEmpty(Value) ? "kein Datenstand" : "Stand: " + Value; }
	}

	public class CWidgetData
	{
		public string Textzeile;
		public string ItemRefData;
		public bool bBold;
		public int m_IconID;

		public CWidgetData(string _Textzeile, string _ItemRefData, bool _bBold, int _IconID)
		{
			Textzeile = _Textzeile;
			ItemRefData = _ItemRefData;
			bBold = _bBold;
			m_IconID = _IconID;
		}
	}

	/// <summary>An entry that a list widget shows, newest first.</summary>
	public interface IWidgetListItem
	{
		DateTime GetWidgetZeitpunkt();
		CWidgetData GetWidgetData();
	}

	public interface IDatenaktualisierungBase
	{
		string GetTitel();
		Task Aktualisiere();
	}
}

namespace MFXGlobal.XMLHelper
{
	public abstract class XmlElementBase
	{
		public string m_Name;

		public abstract void Save(XElement Parent);
		public abstract void Load(XElement Parent);
	}

	public class XmlElementDataValue<T> : XmlElementBase
	{
		public T m_Value;
		readonly T m_Default;

		public XmlElementDataValue(string Name, T Default) { m_Name = Name; m_Value = m_Default = Default; }
		public T Value { get { return m_Value; } set { m_Value = value; } }

		public override void Save(XElement Parent)
		{
			if( m_Value != null )
				Parent.Add(new XElement(m_Name, Convert.ToString(m_Value, CultureInfo.InvariantCulture)));
		}
		public override void Load(XElement Parent)
		{
			XElement e = Parent.Element(m_Name);
			m_Value = e == null ? m_Default : (T)Convert.ChangeType(e.Value, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class XmlElementDataValueInteger : XmlElementDataValue<int>
	{
		public XmlElementDataValueInteger(string Name, int Default = 0) : base(Name, Default) { }
	}

	public class XmlElementDataValueString : XmlElementDataValue<string>
	{
		public XmlElementDataValueString(string Name, string Default = null) : base(Name, Default) { }
	}

	public class XmlElementDataValueBool : XmlElementDataValue<bool>
	{
		public XmlElementDataValueBool(string Name, bool Default = false) : base(Name, Default) { }
	}

	/// <summary>An element made of other elements; UpdateComponentsForLoadOrSave names them with AddXmlElement.</summary>
	public abstract class XmlElementComposite : XmlElementBase
	{
		List<XmlElementBase> m_Components;

		protected XmlElementComposite(string Name = "Item") { m_Name = Name; }
		protected abstract void UpdateComponentsForLoadOrSave(bool bSave, int Version);
		protected void AddXmlElement(XmlElementBase Element) { m_Components.Add(Element); }

		List<XmlElementBase> Components(bool bSave)
		{
			m_Components = new List<XmlElementBase>();
			UpdateComponentsForLoadOrSave(bSave, 1);
			return m_Components;
		}

		public XElement ToXml()
		{
			XElement e = new XElement(m_Name);
			foreach( XmlElementBase c in Components(true) )
				c.Save(e);
			return e;
		}
		public void FromXml(XElement e)
		{
			foreach( XmlElementBase c in Components(false) )
				c.Load(e);
		}
		public override void Save(XElement Parent) { Parent.Add(ToXml()); }
		public override void Load(XElement Parent) { FromXml(Parent.Element(m_Name) ?? new XElement(m_Name)); }
	}

	public class XmlElementList<T> : XmlElementBase where T : XmlElementComposite
	{
		readonly List<T> m_List = new List<T>();
		readonly Func<T> m_CreateNew;

		public XmlElementList(string Name, Func<T> CreateNew) { m_Name = Name; m_CreateNew = CreateNew; }
		public List<T> GetList() { return m_List; }

		public override void Save(XElement Parent) { Parent.Add(new XElement(m_Name, m_List.Select(i => i.ToXml()))); }
		public override void Load(XElement Parent)
		{
			m_List.Clear();
			foreach( XElement e in Parent.Element(m_Name)?.Elements() ?? Enumerable.Empty<XElement>() )
			{
				T Item = m_CreateNew();
				Item.FromXml(e);
				m_List.Add(Item);
			}
		}
	}
}

namespace MFXGlobal.DocView
{
	using MFXGlobal.Pages;
	using MFXGlobal.XMLHelper;

	/// <summary>A document: one XML file in the Personal folder, which on the device is the app's files folder.</summary>
	public abstract class CDocument : XmlElementComposite
	{
		protected CDocument(string Dateiname) : base("Dokument") { m_Dateiname = Dateiname; }
		readonly string m_Dateiname;

		string GetPfad() { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), m_Dateiname); }

		public Task OnOpenDocument()
		{
			string Pfad = GetPfad();
			FromXml(File.Exists(Pfad) ? XElement.Load(Pfad) : new XElement(m_Name));
			return Task.CompletedTask;
		}

		public Task OnSaveDocument()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(GetPfad()));
			ToXml().Save(GetPfad());
			return Task.CompletedTask;
		}

		/// <summary>Fills the document from its XML text, as the server sends it.</summary>
		public void LoadFromText(string Xml) { FromXml(XElement.Parse(Xml)); }

		public virtual Page CreateView() { throw new NotSupportedException(GetType().Name + " has no view"); }
	}

	public abstract class CFrameContent
	{
		protected readonly CContentView m_Parent;
		protected CFrameContent(CContentView Parent) { m_Parent = Parent; }
		public abstract View CreateView();
	}

	public class CFrameContent_SimpleText : CFrameContent
	{
		readonly string m_Titel, m_Text;
		public CFrameContent_SimpleText(CContentView Parent, string Titel, string Text) : base(Parent) { m_Titel = Titel; m_Text = Text; }
		public override View CreateView()
		{
			StackLayout s = new StackLayout();
			if( !string.IsNullOrEmpty(m_Titel) )
				s.Children.Add(new Label { Text = m_Titel, FontAttributes = FontAttributes.Bold });
			s.Children.Add(new Label { Text = m_Text });
			return new Frame { Content = s };
		}
	}

	public abstract class CFrameContent_ActionListItem
	{
		public readonly string m_Text;
		protected CFrameContent_ActionListItem(string Text) { m_Text = Text; }
		public abstract void OnAction();
	}

	public class CFrameContent_ActionListItem_Internet : CFrameContent_ActionListItem
	{
		readonly string m_Url;
		public CFrameContent_ActionListItem_Internet(string Text, string Url) : base(string.IsNullOrEmpty(Text) ? Url : Text) { m_Url = Url; }
		public override void OnAction() { Device.OpenUri(new Uri(m_Url)); }
	}

	public class CFrameContent_ActionList : CFrameContent
	{
		readonly CFrameContent_ActionListItem[] m_Items;
		readonly string m_Titel, m_Hinweis;
		public CFrameContent_ActionList(CContentView Parent, CFrameContent_ActionListItem[] Items, string Titel, string Hinweis) : base(Parent)
		{
			m_Items = Items; m_Titel = Titel; m_Hinweis = Hinweis;
		}
		public override View CreateView()
		{
			StackLayout s = new StackLayout();
			s.Children.Add(new Label { Text = m_Titel, FontAttributes = FontAttributes.Bold });
			foreach( CFrameContent_ActionListItem Item in m_Items )
			{
				Button b = new Button { Text = Item.m_Text };
				b.Clicked += (o, e) => Item.OnAction();
				s.Children.Add(b);
			}
			if( !string.IsNullOrEmpty(m_Hinweis) )
				s.Children.Add(new Label { Text = m_Hinweis });
			return new Frame { Content = s };
		}
	}

	/// <summary>A page built from the frames of GetFrameContentList when it first appears.</summary>
	public abstract class CContentView : PageBaseWithProgress
	{
		protected abstract void GetFrameContentList(List<CFrameContent> content);

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if( Content != null )
				return;
			List<CFrameContent> Frames = new List<CFrameContent>();
			GetFrameContentList(Frames);
			StackLayout s = new StackLayout();
			foreach( CFrameContent f in Frames )
				s.Children.Add(f.CreateView());
			Content = new ScrollView { Content = s };
		}
	}
}

namespace MFXGlobal.Pages
{
	public class PageBaseWithProgress : ContentPage
	{
		public void StartNewPage(Page page, bool animated)
		{
			Navigation.PushAsync(page, animated);
		}
	}
}

namespace MFXGlobal.SoundRecording
{
	public interface ISoundRecording
	{
		bool IsRecordingAvailable();
	}

	public static class CSoundRecording
	{
		public static ISoundRecording m_Current;
		public static void Init(ISoundRecording Impl) { m_Current = Impl; }
	}
}
