/*
 * Lets the user choose which device calendars the app uses, and reads their events. The platform
 * supplies an ICalendarFromOSAccess. The choices are stored as platform-created elements in a
 * device document and matched against the device's calendars by IstAehnlich, not by identity. The
 * page asks for permission, then lists every calendar with a switch that saves the choice at once.
 * GetCalendarItems compares the stored choice with the calendars currently on the device and asks
 * the platform for the matching calendars' events in the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.Pages;
using MFXGlobal.XMLHelper;
using Xamarin.Forms;

namespace MFMobil.CalendarFromOS
{
	/// <summary>The platform's access to the device's calendars.</summary>
	public interface ICalendarFromOSAccess
	{
		string GetName();
		bool GetCalendars(List<CBaseCalendar> Result, out string Fehlermeldung);
		bool HasCalendarPermission();
		void AskForCalendarPermission(PageCalendarFromOS Parent);
		CBaseCalendar CreateNew();
		bool GetCalendarItems(List<CBaseCalendar> ChoosenCalender, T_Datum DatumStart, T_Datum DatumEnde, List<CBaseCalendarItem> Result, out string Fehlermeldung);
		bool HasOpenOSCalendar();
		void OpenOSCalendar();
	}

	public abstract class CBaseCalendar : XmlElementComposite
	{
		protected CBaseCalendar() : base("Kalender") { }
		public abstract string GetDisplayName();
		/// <summary>
		/// Both IstGewaehlt and SetGewaehlt rely on this to equate a stored calendar with a device
		/// calendar.
		/// </summary>
		public abstract bool IstAehnlich(CBaseCalendar Other);
	}

	public class CBaseCalendarItem
	{
		public string m_Title;
		public string m_Notiz;
		public string m_Ort;
		public List<double> m_AlarmeInSekunden = new List<double>();
		public DateTime m_Start;
		public DateTime m_Ende;

		public void InitStartEndezeit(DateTime Start, DateTime Ende)
		{
			m_Start = Start;
			m_Ende = Ende;
		}
	}

	/// <summary>The chosen calendars (device document), and their events through the platform's access.</summary>
	public class CCalendarFromOSAccess : CDocument
	{
		/// <summary>
		/// Shared by all documents and pages. The list's factory calls m_Access.CreateNew, so the
		/// platform must be set before a document holding stored calendars is loaded.
		/// </summary>
		static ICalendarFromOSAccess m_Access;
		public XmlElementList<CBaseCalendar> m_Gewaehlt = new XmlElementList<CBaseCalendar>("Kalender", () => m_Access.CreateNew());

		CCalendarFromOSAccess() : base("Kalender.xml") { }

		protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
		{
			AddXmlElement(m_Gewaehlt);
		}

		public static ICalendarFromOSAccess Access { get { return m_Access; } }

		/// <summary>
		/// Replaces any access already set.
		/// </summary>
		public static void InitialisierePlattform(ICalendarFromOSAccess Access) { m_Access = Access; }

		/// <summary>
		/// Keeps an access already set, so an earlier platform registration wins.
		/// </summary>
		public static void InitialisierePlattformBeiBedarf(ICalendarFromOSAccess Access)
		{
			if( m_Access == null )
				m_Access = Access;
		}

		/// <summary>
		/// Blocks until the device document is loaded.
		/// </summary>
		internal static CCalendarFromOSAccess Open()
		{
			CCalendarFromOSAccess Doc = new CCalendarFromOSAccess();
			Doc.OnOpenDocument().Wait();
			return Doc;
		}

		public bool IstGewaehlt(CBaseCalendar Calendar) { return m_Gewaehlt.GetList().Any(c => c.IstAehnlich(Calendar)); }

		/// <summary>
		/// Removing every similar entry first means switching a calendar on twice stores it only
		/// once, and switching it off removes all of its matches. The device's own calendar object
		/// is stored, and the document is saved at once, blocking.
		/// </summary>
		public void SetGewaehlt(CBaseCalendar Calendar, bool Gewaehlt)
		{
			m_Gewaehlt.GetList().RemoveAll(c => c.IstAehnlich(Calendar));
			if( Gewaehlt )
				m_Gewaehlt.GetList().Add(Calendar);
			OnSaveDocument().Wait();
		}

		/// <summary>The chosen calendars' items of the range; none without access or permission.</summary>
		public static List<CBaseCalendarItem> GetCalendarItems(T_Datum Von, T_Datum Bis)
		{
			List<CBaseCalendarItem> Result = new List<CBaseCalendarItem>();
			try
			{
				if( m_Access == null || !m_Access.HasCalendarPermission() )
					return Result;
				CCalendarFromOSAccess Doc = Open();
				List<CBaseCalendar> Geraet = new List<CBaseCalendar>();
				if( Doc.m_Gewaehlt.GetList().Count == 0 || !m_Access.GetCalendars(Geraet, out string Fehler) )
					return Result;
				if( !m_Access.GetCalendarItems(Geraet.Where(Doc.IstGewaehlt).ToList(), Von, Bis, Result, out Fehler) )
					MFXGlobal.CObject.TraceDebug(Fehler);
			}
			catch( Exception Ex )
			{
				// without an activity the platform can't tell the permission
				MFXGlobal.CObject.TraceDebug(Ex.Message);
			}
			return Result;
		}
	}

	/// <summary>The device's calendars, each with a switch that chooses it.</summary>
	public class PageCalendarFromOS : PageBaseWithProgress
	{
		readonly StackLayout m_Layout = new StackLayout();

		public PageCalendarFromOS()
		{
			// Needs the platform access to be set before the page is built.
			Title = CCalendarFromOSAccess.Access.GetName();
			Content = new ScrollView { Content = m_Layout };
		}

		/// <summary>
		/// Runs on every appearance. AskForCalendarPermission receives the page, and the page's
		/// public OnDoneRequestPermissions builds the list once the answer is known.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if( CCalendarFromOSAccess.Access.HasCalendarPermission() )
				OnDoneRequestPermissions(true);
			else
				CCalendarFromOSAccess.Access.AskForCalendarPermission(this);
		}

		public void OnDoneRequestPermissions(bool OK)
		{
			// Clearing first keeps repeated calls from stacking rows.
			m_Layout.Children.Clear();
			if( !OK )
			{
				m_Layout.Children.Add(new Label { Text = "Der Zugriff auf die Kalender wurde verweigert." });
				return;
			}
			CCalendarFromOSAccess Doc = CCalendarFromOSAccess.Open();
			List<CBaseCalendar> Kalender = new List<CBaseCalendar>();
			// On failure the message is shown, and any calendars already in the list are still
			// listed below it.
			if( !CCalendarFromOSAccess.Access.GetCalendars(Kalender, out string Fehlermeldung) )
				m_Layout.Children.Add(new Label { Text = Fehlermeldung });
			foreach( CBaseCalendar Cal in Kalender )
			{
				// All switches share this one Doc, so successive toggles build on each other's
				// saved state instead of reopening the file.
				Switch s = new Switch { IsToggled = Doc.IstGewaehlt(Cal) };
				s.Toggled += (o, e) => Doc.SetGewaehlt(Cal, e.Value);
				m_Layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = Cal.GetDisplayName() }, s } });
			}
			if( CCalendarFromOSAccess.Access.HasOpenOSCalendar() )
			{
				Button Oeffnen = new Button { Text = "Kalender öffnen" };
				Oeffnen.Clicked += (o, e) => CCalendarFromOSAccess.Access.OpenOSCalendar();
				m_Layout.Children.Add(Oeffnen);
			}
		}
	}
}
