// Stand-in for the Android host's content layer (Android.Content, .PM, Android.Net, Android.OS, Android.Database,
// Android.Runtime): intents with extras, the content resolver that finds providers by authority, cursors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		/// <summary>
		/// Does nothing in this stub, whereas in Xamarin.Android it refreshes the resource ids of
		/// referenced libraries.
		/// </summary>
		public static void UpdateIdValues() { }
	}
}

namespace Android.OS
{
	public class Bundle { }

	/// <summary>An opened file of a content provider.</summary>
	public class ParcelFileDescriptor
	{
		public readonly string m_Path;
		public ParcelFileDescriptor(string path) { m_Path = path; }
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		string m_Text { get { return (string)m_Value; } }

		public static Uri Parse(string text) { return new Uri { m_Value = text }; }
		public string Scheme { get { int i = m_Text.IndexOf(':'); return i < 0 ? null : m_Text.Substring(0, i); } }
		string Rest { get { int i = m_Text.IndexOf("://"); return i < 0 ? m_Text : m_Text.Substring(i + 3); } }
		public string Authority { get { string r = Rest; int i = r.IndexOf('/'); return i < 0 ? r : r.Substring(0, i); } }
		public string Path { get { string r = Rest; int i = r.IndexOf('/'); return i < 0 ? "" : r.Substring(i); } }
		/// <summary>
		/// Splits on every slash, so a path ending in a slash gives an empty last segment here,
		/// whereas Android skips empty segments and returns the one before it.
		/// </summary>
		public string LastPathSegment { get { return System.Uri.UnescapeDataString(Path.Split('/').Last()); } }
		public override string ToString() { return m_Text; }
	}
}

namespace Android.Database
{
	public interface ICursor
	{
		int Count { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string name);
		string GetString(int column);
		int GetInt(int column);
		long GetLong(int column);
		void Close();
	}

	/// <summary>Counts the cursors not yet closed, as Android warns of them.</summary>
	public class MatrixCursor : ICursor
	{
		/// <summary>
		/// Absent from Android's MatrixCursor: every construction raises it and only the first
		/// Close of each cursor lowers it, so a count above zero after a run shows cursors left
		/// open.
		/// </summary>
		public static int m_Open;
		readonly string[] m_Columns;
		readonly List<Java.Lang.Object[]> m_Rows = new List<Java.Lang.Object[]>();
		int m_Pos = -1;
		bool m_Closed;

		public MatrixCursor(string[] columnNames, int initialCapacity = 0) { m_Columns = columnNames; m_Open++; }
		public void AddRow(Java.Lang.Object[] columnValues) { m_Rows.Add(columnValues); }
		public int Count { get { return m_Rows.Count; } }
		public bool MoveToFirst() { m_Pos = 0; return m_Rows.Count > 0; }
		public bool MoveToNext() { m_Pos++; return m_Pos < m_Rows.Count; }
		public int GetColumnIndex(string name) { return Array.IndexOf(m_Columns, name); }
		public string GetString(int column) { return m_Rows[m_Pos][column]?.m_Value?.ToString(); }
		public int GetInt(int column) { return (int)GetLong(column); }
		public long GetLong(int column) { return Convert.ToInt64(m_Rows[m_Pos][column]?.m_Value ?? 0L); }
		public void Close() { if( !m_Closed ) m_Open--; m_Closed = true; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

	public enum Permission { Granted = 0, Denied = -1 }

	public enum Protection { Signature = 2 }
}

namespace Android.Content
{
	using Android.Net;

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000 }

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public class Context : Java.Lang.Object
	{
		public const string JobSchedulerService = "jobscheduler";
		public const string NotificationService = "notification";

		/// <summary>
		/// Always one fixed name in this stub, whereas Android reports the package of the running
		/// app.
		/// </summary>
		public string PackageName { get { return "de.belnera.MFMobil"; } }
		public ContentResolver ContentResolver { get { return ContentResolver.m_Current; } }
		public Context ApplicationContext { get { return Android.App.Application.Context; } }

		/// <summary>
		/// Only the two names above are known here and any other gives null, where Android returns
		/// the matching system service.
		/// </summary>
		public Java.Lang.Object GetSystemService(string name)
		{
			if( name == JobSchedulerService )
				return Android.App.Job.JobScheduler.m_Current;
			if( name == NotificationService )
				return Android.App.NotificationManager.m_Current;
			return null;
		}

		/// <summary>An activity of the app whose class or IntentFilter fits is launched, else an app the host installed
		/// for the action is started, else ActivityNotFoundException.</summary>
		public virtual void StartActivity(Intent intent)
		{
			Type target = intent.Component?.m_Class.m_Type ?? Android.App.Application.FindActivity(intent.Action);
			if( target != null )
			{
				Android.App.Activity.Launch(target, intent);
				return;
			}
			if( intent.Action != null && Android.App.Application.m_InstalledActions.Contains(intent.Action) )
			{
				Android.App.Application.m_StartedApps.Add(intent.Action + " " + intent.Data);
				return;
			}
			throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
		}
	}

	public class ComponentName : Java.Lang.Object
	{
		public readonly Java.Lang.Class m_Class;
		public ComponentName(Context context, Java.Lang.Class cls) { m_Class = cls; m_Value = cls.m_Value; }
		public string ClassName { get { return m_Class.m_Type.FullName; } }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";

		public readonly Dictionary<string, object> m_Extras = new Dictionary<string, object>();
		public string Action { get; set; }
		public string Type { get; set; }
		public Uri Data { get; set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; private set; }

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Uri uri) { Action = action; Data = uri; }
		public Intent(Context context, System.Type type) { Component = new ComponentName(context, Java.Lang.Class.FromType(type)); }
		public Intent(Intent other)
		{
			Action = other.Action; Type = other.Type; Data = other.Data; Component = other.Component; Flags = other.Flags;
			FillIn(other);
		}

		public Intent PutExtra(string name, string value) { m_Extras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { m_Extras[name] = value; return this; }
		public Intent PutExtra(string name, Java.Lang.Object value) { m_Extras[name] = value; return this; }
		public Intent PutParcelableArrayListExtra(string name, IList<Java.Lang.Object> value) { m_Extras[name] = value; return this; }
		public string GetStringExtra(string name) { return m_Extras.TryGetValue(name, out object v) ? v as string : null; }
		public int GetIntExtra(string name, int defaultValue) { return m_Extras.TryGetValue(name, out object v) && v is int i ? i : defaultValue; }
		public Java.Lang.Object GetParcelableExtra(string name) { return m_Extras.TryGetValue(name, out object v) ? v as Java.Lang.Object : null; }
		public IList<Java.Lang.Object> GetParcelableArrayListExtra(string name) { return m_Extras.TryGetValue(name, out object v) ? v as IList<Java.Lang.Object> : null; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

		/// <summary>Merges the extras of a fill-in intent, as a list row does into its pending intent template.</summary>
		public void FillIn(Intent other)
		{
			foreach( var kv in other.m_Extras )
				m_Extras[kv.Key] = kv.Value;
		}
	}

	public class ContentValues : Java.Lang.Object { }

	public abstract class ContentProvider : Context
	{
		public abstract bool OnCreate();
		public abstract Android.Database.ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
		public virtual string GetType(Uri uri) { return null; }
		public virtual Uri Insert(Uri uri, ContentValues values) { return null; }
		public virtual int Delete(Uri uri, string selection, string[] selectionArgs) { return 0; }
		public virtual int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs) { return 0; }
		public virtual Android.OS.ParcelFileDescriptor OpenFile(Uri uri, string mode) { throw new FileNotFoundException(uri.ToString()); }
	}

	/// <summary>Finds the app's providers by the authority of their [ContentProvider] attribute, and the host's by the
	/// authority they were added under.</summary>
	public class ContentResolver
	{
		internal static readonly ContentResolver m_Current = new ContentResolver();
		public static readonly Dictionary<string, ContentProvider> m_HostProviders = new Dictionary<string, ContentProvider>
		{
			{ "com.android.calendar", new Android.Provider.CalendarContract.Provider() },
			{ "device.documents", new Android.Provider.DocumentsProvider() },
		};

		/// <summary>
		/// Every lookup of an app provider creates and initialises a new instance, so nothing a
		/// provider keeps in fields survives between calls, unlike Android, which keeps one
		/// instance per provider.
		/// </summary>
		public static ContentProvider FindProvider(string authority)
		{
			if( m_HostProviders.TryGetValue(authority, out ContentProvider p) )
				return p;
			Type t = Android.App.Application.AppTypes().FirstOrDefault(x => x.GetCustomAttributes(typeof(ContentProviderAttribute), false)
				.Cast<ContentProviderAttribute>().Any(a => a.m_Authorities.Contains(authority)));
			if( t == null )
				return null;
			p = (ContentProvider)Activator.CreateInstance(t);
			p.OnCreate();
			return p;
		}

		/// <summary>A provider's read permission must have been granted.</summary>
		public Android.Database.ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			ContentProvider p = FindProvider(uri.Authority);
			string Permission = ((ContentProviderAttribute)p?.GetType().GetCustomAttributes(typeof(ContentProviderAttribute), false).FirstOrDefault())?.ReadPermission;
			// A missing read permission throws UnauthorizedAccessException here, where Android
			// throws SecurityException; an unknown authority gives null, as on Android.
			if( Permission != null && !Android.App.Application.m_GrantedPermissions.Contains(Permission) )
				throw new UnauthorizedAccessException("Permission Denial: requires " + Permission);
			return p?.Query(uri, projection, selection, selectionArgs, sortOrder);
		}

		public Stream OpenInputStream(Uri uri)
		{
			ContentProvider p = FindProvider(uri.Authority) ?? throw new FileNotFoundException(uri.ToString());
			return File.OpenRead(p.OpenFile(uri, "r").m_Path);
		}
	}

	public class BroadcastReceiver : Context { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ContentProviderAttribute : Attribute
	{
		public readonly string[] m_Authorities;
		public ContentProviderAttribute(string[] authorities) { m_Authorities = authorities; }
		public bool Exported { get; set; }
		public string ReadPermission { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute
	{
		public string Label { get; set; }
		public bool Exported { get; set; }
		public bool Enabled { get; set; }
	}
}
