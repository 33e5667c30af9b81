// The device: does the Android host's part for the app (starting the activity, running jobs, tapping
// notifications, placing widgets, filling the calendar, sharing documents) and prints what changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.App.Job;
using Android.Appwidget;
using Android.Content;
using Android.Provider;
using Android.Widget;
using Xamarin.Forms;
using XFApplication = Xamarin.Forms.Application;
using FormsActivity = Xamarin.Forms.Platform.Android.FormsAppCompatActivity;

public class CDevice
{
	/// <summary>
	/// Last printed snapshot per part. Removing a key makes PrintChanges print that part in full
	/// again, as "jobs" and "screen" do.
	/// </summary>
	readonly Dictionary<string, List<string>> m_Shown = new Dictionary<string, List<string>>();
	readonly TextWriter m_Out;

	public CDevice(string DeviceDir, string ServerDir, TextWriter Out)
	{
		Directory.CreateDirectory(DeviceDir);
		// the app's files folder is Environment.SpecialFolder.Personal, which is $XDG_DOCUMENTS_DIR, else $HOME/Documents
		Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(DeviceDir));
		// The paths are made absolute, so a later change of the working directory does not move
		// the app's or the server's files.
		Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(DeviceDir));
		Environment.SetEnvironmentVariable(WebServerBase.CWebServer.SETTING, Path.GetFullPath(ServerDir));
		m_Out = Out;
	}

	static JobScheduler Jobs { get { return (JobScheduler)Android.App.Application.Context.GetSystemService(Context.JobSchedulerService); } }
	static NotificationManager Notifications { get { return NotificationManager.FromContext(Android.App.Application.Context); } }
	static AppWidgetManager Widgets { get { return AppWidgetManager.GetInstance(Android.App.Application.Context); } }

	public void Execute(string Line)
	{
		// Runs of spaces collapse. Rest(i) rejoins the words from i on with single spaces: "press
		// Neuer   Termin" presses "Neuer Termin".
		string[] a = Line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if( a.Length == 0 )
			return;
		string Rest(int i) { return string.Join(" ", a.Skip(i)); }
		try
		{
			switch( a[0] )
			{
				case "start": Start(a); break;
				case "share": Share(a[1], a.Skip(2).ToArray()); break;
				// First throws when no button on the current page has that text; the catch below
				// reports it.
				case "press": Find<Button>().First(b => b.Text == Rest(1)).SendClicked(); break;
				// The numbers are 1-based in tree order, the same ones Screen prints as <1: ...>
				// and (1: ...).
				case "enter": Find<InputView>()[int.Parse(a[1]) - 1].Text = Rest(2); break;
				case "switch": { Switch s = Find<Switch>()[int.Parse(a[1]) - 1]; s.IsToggled = !s.IsToggled; break; }
				// The pop is not awaited.
				case "back": (XFApplication.Current.MainPage as NavigationPage)?.PopAsync(); break;
				case "jobs": m_Shown.Remove("jobs"); break;
				case "run": if( !Jobs.Run(int.Parse(a[1])) ) m_Out.WriteLine("no job " + a[1]); break;
				// The notification is removed after its intent is sent, whether or not it is
				// auto-cancel. An unknown id throws KeyNotFoundException, which is printed as an
				// error.
				case "tap": Notifications.m_Shown[int.Parse(a[1])].m_ContentIntent?.Send(); Notifications.Cancel(int.Parse(a[1])); break;
				case "swipe": Notifications.m_Shown[int.Parse(a[1])].m_DeleteIntent?.Send(); Notifications.Cancel(int.Parse(a[1])); break;
				case "widget": Widget(a[1], a.Length > 2 ? int.Parse(a[2]) : 0); break;
				case "query": Query(a[1], Rest(2)); break;
				// Short names get the prefix: "grant READ_CALENDAR" adds
				// "android.permission.READ_CALENDAR".
				case "grant": Android.App.Application.m_GrantedPermissions.Add(a[1].Contains('.') ? a[1] : "android.permission." + a[1]); break;
				case "install": Android.App.Application.m_InstalledActions.Add(a[1]); break;
				// Arguments are id, display name and account, each one word.
				case "calendar": CalendarContract.m_Calendars.Add(new Dictionary<string, Java.Lang.Object> { { "_id", long.Parse(a[1]) }, { "calendar_displayName", a[2] }, { "account_name", a[3] } }); break;
				// Arguments are event id, calendar id, begin, end, all-day flag (1 or not), then
				// the title. Begin and end must be single words.
				case "event": Event(a, Rest(6)); break;
				case "reminder": CalendarContract.m_Reminders.Add((long.Parse(a[1]), int.Parse(a[2]))); break;
				case "screen": m_Shown.Remove("screen"); break;
				default: m_Out.WriteLine("unknown command " + a[0]); break;
			}
			// One-shot jobs without latency run before the printout, so their effects show with
			// the command that scheduled them. After an error this is skipped, but the changes are
			// still printed.
			RunDueJobs();
		}
		catch( Exception Ex )
		{
			// An exception from Task.Wait arrives wrapped, so the inner one's message is printed
			// where there is one.
			m_Out.WriteLine("error: " + (Ex.InnerException ?? Ex).Message);
		}
		PrintChanges();
	}

	void Start(string[] a)
	{
		// A first word without "=" is the action; otherwise ActionMain is used. Later words
		// without "=" extend the last key's extra: "start Titel=Hallo Welt" puts "Hallo Welt"
		// under Titel. Words before any key are ignored.
		bool HatAction = a.Length > 1 && !a[1].Contains('=');
		Intent Intent = new Intent(HatAction ? a[1] : Intent.ActionMain);
		string Key = null;
		foreach( string w in a.Skip(HatAction ? 2 : 1) )
		{
			if( w.Contains('=') )
				Intent.PutExtra(Key = w.Substring(0, w.IndexOf('=')), w.Substring(w.IndexOf('=') + 1));
			else if( Key != null )
				Intent.PutExtra(Key, Intent.GetStringExtra(Key) + " " + w);
		}
		// MainActivity is started whatever the action.
		Activity.Launch(typeof(MFMobil.Droid.MainActivity), Intent);
	}

	void Share(string Mime, string[] Items)
	{
		// Plain text always goes as one ActionSend with the words joined. Other types send one
		// stream, or ActionSendMultiple with a list when given several items.
		Intent Intent = new Intent(Items.Length > 1 && Mime != "text/plain" ? Intent.ActionSendMultiple : Intent.ActionSend) { Type = Mime };
		if( Mime == "text/plain" )
			Intent.PutExtra(Intent.ExtraText, string.Join(" ", Items));
		else if( Items.Length == 1 )
			Intent.PutExtra(Intent.ExtraStream, DocumentsProvider.Add(Items[0]));
		else
			Intent.PutParcelableArrayListExtra(Intent.ExtraStream, Items.Select(i => (Java.Lang.Object)DocumentsProvider.Add(i)).ToList());
		Android.App.Application.Context.StartActivity(Intent);
	}

	void Event(string[] a, string Titel)
	{
		bool AllDay = a[5] == "1";
		// All-day times are taken as UTC as given; other times as local, converted to UTC. So
		// midnight of an all-day event stays midnight UTC.
		long Ms(string s) { DateTime d = DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture); return new DateTimeOffset(AllDay ? DateTime.SpecifyKind(d, DateTimeKind.Utc) : d.ToUniversalTime()).ToUnixTimeMilliseconds(); }
		CalendarContract.m_Events.Add(new Dictionary<string, Java.Lang.Object>
		{
			{ "_id", (long)CalendarContract.m_Events.Count + 1 }, { "event_id", long.Parse(a[1]) }, { "calendar_id", long.Parse(a[2]) }, { "begin", Ms(a[3]) }, { "end", Ms(a[4]) }, { "allDay", AllDay ? 1L : 0L }, { "title", Titel },
		});
	}

	void Widget(string Class, int Row)
	{
		// The provider is found by simple class name in the app assembly, and an instance is
		// updated as the launcher would.
		Type Provider = Android.App.Application.AppTypes().First(t => t.Name == Class);
		ComponentName Name = new ComponentName(Android.App.Application.Context, Java.Lang.Class.FromType(Provider));
		if( Widgets.GetAppWidgetIds(Name).Length == 0 )
			Widgets.Place(Provider);
		((AppWidgetProvider)Activator.CreateInstance(Provider)).OnUpdate(Android.App.Application.Context, Widgets, Widgets.GetAppWidgetIds(Name));
		// Jobs scheduled by the update run first. The snapshot key is then dropped so the whole
		// widget is printed.
		RunDueJobs();
		m_Shown.Remove("widget " + Widgets.GetAppWidgetIds(Name)[0]);
		// Row is 1-based. The widget is printed before the tap, and then the row's fill-in is sent
		// through the widget's template, as a tap on that row would.
		if( Row > 0 )
		{
			PrintChanges();
			int Id = Widgets.GetAppWidgetIds(Name)[0];
			Widgets.m_Views[Id].m_Template.Send(Widgets.m_Rows[Id][Row - 1].m_FillIn);
		}
	}

	void Query(string Authority, string Selection)
	{
		// The selection goes both into the URI path (escaped) and into the selection argument.
		Android.Net.Uri Uri = Android.Net.Uri.Parse("content://" + Authority + "/" + System.Uri.EscapeDataString(Selection));
		Android.Database.ICursor c = Android.App.Application.Context.ContentResolver.Query(Uri, null, Selection, null, null);
		m_Out.WriteLine("rows: " + (c?.Count ?? 0));
		while( c != null && c.MoveToNext() )
			m_Out.WriteLine(string.Join("; ", new[] { "_display_name", "_size", "_kndnamen", "_error" }.Where(n => c.GetColumnIndex(n) >= 0).Select(n => n + "=" + c.GetString(c.GetColumnIndex(n)))));
		// Closed here so that the "CURSORS not closed" line in Snapshot stays empty.
		c?.Close();
		try
		{
			// A provider without a readable stream throws IOException, and then no content line is
			// printed.
			using( StreamReader r = new StreamReader(Android.App.Application.Context.ContentResolver.OpenInputStream(Uri)) )
				m_Out.WriteLine("content: " + r.ReadToEnd());
		}
		catch( IOException )
		{
		}
	}

	static void RunDueJobs()
	{
		JobInfo Due;
		// Run drops a one-shot job before starting it, so each pass removes the job it ran.
		// Periodic jobs and jobs with latency wait for an explicit "run".
		while( (Due = Jobs.AllPendingJobs.FirstOrDefault(j => !j.IsPeriodic && j.MinLatencyMillis == 0)) != null )
			Jobs.Run(Due.Id);
	}

	static Page CurrentPage()
	{
		Page p = XFApplication.Current?.MainPage;
		// Inside a NavigationPage the top page of the stack counts.
		return p is NavigationPage n ? n.CurrentPage : p;
	}

	static List<T> Find<T>() where T : Element
	{
		return Tree(CurrentPage()).OfType<T>().ToList();
	}

	/// <summary>The page's views in the order they are shown.</summary>
	static IEnumerable<Element> Tree(Element e)
	{
		if( e == null )
			return new Element[0];
		// Depth-first and parent first, so Find and Screen number elements in the same order.
		return new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Tree));
	}

	static IEnumerable<string> Screen()
	{
		Page p = CurrentPage();
		if( p == null )
			return new string[0];
		int Input = 0, Switches = 0;
		// Elements that map to null or empty text are left out. The input and switch counters
		// match the indexes that "enter" and "switch" take.
		return new[] { "== " + p.Title }.Concat(Tree(p).Select(e => e switch
		{
			Label l => l.FormattedText?.ToString() ?? l.Text,
			Button b => "[" + b.Text + "]",
			InputView i => "<" + ++Input + ": " + (i.Text ?? (i as Entry)?.Placeholder) + ">",
			Switch s => "(" + ++Switches + ": " + (s.IsToggled ? "on" : "off") + ")",
			_ => null,
		}).Where(t => !string.IsNullOrEmpty(t)));
	}

	Dictionary<string, List<string>> Snapshot()
	{
		// Parts with nothing to report yield "", which PrintChanges skips.
		Dictionary<string, List<string>> s = new Dictionary<string, List<string>>
		{
			{ "screen", Screen().ToList() },
			{ "alerts", FormsActivity.m_Alerts.Select(x => "ALERT " + x).ToList() },
			{ "links", FormsActivity.m_OpenedLinks.Select(x => "LINK " + x).ToList() },
			{ "apps", Android.App.Application.m_StartedApps.Select(x => "APP started " + x).ToList() },
			{ "cursors", new List<string> { Android.Database.MatrixCursor.m_Open > 0 ? "CURSORS not closed: " + Android.Database.MatrixCursor.m_Open : "" } },
			{ "activity", new List<string> { Android.App.Application.m_CurrentActivity?.IsFinishing == true ? "ACTIVITY finished" : "" } },
			{ "notifications", Notifications.m_Shown.Select(n => string.Format("NOTIFICATION {0}: {1}: {2}{3}{4}{5}", n.Key, n.Value.m_Title, n.Value.m_Text,
				n.Value.m_Defaults != 0 ? " (sound, vibration, light)" : " (silent)", n.Value.m_ContentIntent != null ? " [tap]" : "", n.Value.m_DeleteIntent != null ? " [swipe]" : "")).ToList() },
			{ "jobs", Jobs.AllPendingJobs.Select(j => string.Format("JOB {0}: {1}{2}{3}", j.Id, j.Service.m_Class.m_Type.Name,
				j.IsPeriodic ? " periodic every " + j.IntervalMillis / 60000 + " min" : " once in " + j.MinLatencyMillis / 1000 + " s", j.IsPersisted ? ", persisted" : "")).ToList() },
		};
		// One part per widget id: its texts, then its numbered rows.
		foreach( KeyValuePair<int, RemoteViews> w in Widgets.m_Views )
			s["widget " + w.Key] = w.Value.m_Texts.Values.Select(t => "WIDGET " + t).Concat(Widgets.m_Rows[w.Key].Select((r, i) => "  " + (i + 1) + ": " + string.Join(" ", r.m_Texts.Values))).ToList();
		return s;
	}

	/// <summary>Prints what is new: the whole screen or widget when it changed, else the new lines of each part.</summary>
	void PrintChanges()
	{
		foreach( KeyValuePair<string, List<string>> Part in Snapshot() )
		{
			m_Shown.TryGetValue(Part.Key, out List<string> Before);
			// Screen and widgets are printed whole whenever any line differs. Alerts, links and
			// apps only grow, so only lines past the previous count are printed. Other parts print
			// lines not seen before, so a notification reposted unchanged is not printed again.
			bool Whole = Part.Key == "screen" || Part.Key.StartsWith("widget");
			if( Whole && (Before == null || !Before.SequenceEqual(Part.Value)) )
				Part.Value.ForEach(m_Out.WriteLine);
			else if( Part.Key is "alerts" or "links" or "apps" )
				Part.Value.Skip(Before?.Count ?? 0).ToList().ForEach(m_Out.WriteLine);
			else if( !Whole )
				Part.Value.Where(l => l != "" && (Before == null || !Before.Contains(l))).ToList().ForEach(m_Out.WriteLine);
			m_Shown[Part.Key] = Part.Value;
		}
		m_Out.Flush();
	}
}
