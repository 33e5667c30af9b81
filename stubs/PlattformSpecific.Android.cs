// Small working replacement for the maker's library PlattformSpecific.Android: context keeping, platform init,
// notifications, pending intents, the file content provider base, the main activity base with its permission flow,
// background jobs, list widgets and the start data that intents carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.App.Job;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Widget;
using MFXGlobal.Base;
using MFXGlobal.DocView;
using MFXGlobal.Pages;
using Uri = Android.Net.Uri;

namespace PlattformSpecific.Android
{
	public static class CGlobalContextVerwaltung_Android
	{
		static Activity m_LastActivity;

		public static void AddActivity(Activity activity) { m_LastActivity = activity; }
		public static Activity GetLastActivity() { return m_LastActivity != null && !m_LastActivity.IsFinishing ? m_LastActivity : null; }
		public static Context GetLastContext() { return (Context)GetLastActivity() ?? Application.Context; }
	}

	public static class Component
	{
		public static CFileContentProviderBase m_FileContentProvider;
		public static NotificationImpl.PlatformOptions m_PlatformOptions;
		static int m_LastNotificationID = 100;

		public static void Initialize(CFileContentProviderBase FileContentProvider, NotificationImpl.PlatformOptions Options)
		{
			m_FileContentProvider = FileContentProvider;
			m_PlatformOptions = Options;
		}

		/// <summary>For a process part (a provider) that runs before the app's main entry point.</summary>
		public static void SetRuntimePlatformAndroid() { Xamarin.Forms.Forms.Init(Application.Context, null); }

		public static int GetNextNotificationID() { return Interlocked.Increment(ref m_LastNotificationID); }
	}

	public static class PendingIntentHelper
	{
		public static PendingIntent CreatePendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags, Bundle options = null)
		{
			return PendingIntent.GetActivity(context, requestCode, intent, flags);
		}
	}

	/// <summary>Serves the files of the app's files folder as content://AUTHORITY/NAME.</summary>
	public abstract class CFileContentProviderBase : ContentProvider
	{
		public abstract string GetAuthority();

		static string GetPfad(Uri uri) { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), uri.LastPathSegment); }

		public override bool OnCreate() { return true; }
		public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			MatrixCursor c = new MatrixCursor(new[] { "_display_name", "_size" });
			FileInfo f = new FileInfo(GetPfad(uri));
			if( f.Exists )
				c.AddRow(new Java.Lang.Object[] { f.Name, f.Length });
			return c;
		}
		public override ParcelFileDescriptor OpenFile(Uri uri, string mode)
		{
			string Pfad = GetPfad(uri);
			if( !File.Exists(Pfad) )
				throw new FileNotFoundException(uri.ToString());
			return new ParcelFileDescriptor(Pfad);
		}
	}

	public class AndroidMainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		public class CRequestPermissionsResultHandlerArg : EventArgs
		{
			public int m_RequestCode;
			public string[] m_Permissions;
			public Permission[] m_GrantResults;
		}

		public event EventHandler<CRequestPermissionsResultHandlerArg> OnRequestPermissionsResultHandler;

		/// <summary>The device runs an Android with runtime permissions.</summary>
		public static bool IsAndroidVersionWithPermissions() { return true; }

		public bool NeedRequestPermission(string[] Permissions) { return Permissions.Any(p => CheckSelfPermission(p) != Permission.Granted); }

		public virtual void UpdateJobs(JobScheduler jobScheduler) { }

		protected override void OnResume()
		{
			base.OnResume();
			UpdateJobs(Jobs.CJobSchedulerHelper.GetJobScheduler(this));
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			OnRequestPermissionsResultHandler?.Invoke(this, new CRequestPermissionsResultHandlerArg { m_RequestCode = requestCode, m_Permissions = permissions, m_GrantResults = grantResults });
		}
	}
}

namespace PlattformSpecific.Android.Base
{
	public static class CBasisInitialisierung_Xamarin
	{
		public static void InitialisiereXamarin(Context context, Bundle bundle) { Xamarin.Forms.Forms.Init(context, bundle); }
	}
}

namespace PlattformSpecific.Android.NotificationImpl
{
	public class PlatformOptions
	{
		public int SmallIconDrawable { get; set; }
	}

	public static class NotificationHelper
	{
		public static Notification.Builder CreateSilentNotification(Context context) { return new Notification.Builder(context).SetDefaults(0); }
		public static Notification.Builder CreateNotificationBuilderWithSoundVibrationAndLight(Context context) { return new Notification.Builder(context).SetDefaults(NotificationDefaults.All); }
		public static void Notify(Context context, Notification.Builder builder, int id) { NotificationManager.FromContext(context).Notify(id, builder.Build()); }
	}
}

namespace PlattformSpecific.Android.SoundRecording
{
	/// <summary>The device has no microphone.</summary>
	public class CSoundRecording_Android : MFXGlobal.SoundRecording.ISoundRecording
	{
		public bool IsRecordingAvailable() { return false; }
	}
}

namespace PlattformSpecific.Android.Jobs
{
	public static class CJobSchedulerHelper
	{
		public static JobScheduler GetJobScheduler(Context context) { return (JobScheduler)context.GetSystemService(Context.JobSchedulerService); }
	}

	/// <summary>A background job that runs at most once in its period.</summary>
	public abstract class AktualisierungImHintergrundServiceBase : JobService
	{
		protected abstract void InitialisierePlattform();
		protected abstract int GetSmallIcon();
		protected abstract int GetSekundenPeriodischeAktualisierung();
		protected abstract DateTime? GetLastStartZeit();
		protected abstract void SetLastStartZeit(DateTime? NewValue);
		protected abstract bool NeedToNotifyUser();
		protected abstract void StarteBkHintergrundAktualisierung(JobParameters jobParam);

		public override bool OnStartJob(JobParameters jobParams)
		{
			InitialisierePlattform();
			DateTime? Last = GetLastStartZeit();
			if( Last.HasValue && DateTime.Now - Last.Value < TimeSpan.FromSeconds(GetSekundenPeriodischeAktualisierung()) )
			{
				MFXGlobal.CObject.TraceDebug(GetType().Name + ": letzter Start vor weniger als " + GetSekundenPeriodischeAktualisierung() + " s, übersprungen");
				return false;
			}
			SetLastStartZeit(DateTime.Now);
			StarteBkHintergrundAktualisierung(jobParams);
			return true;
		}

		public override bool OnStopJob(JobParameters jobParams) { return true; }

		public void OnAktualisierungFinished(JobParameters jobParam) { JobFinished(jobParam, false); }

		public void NotifyUser(string Titel, string Text)
		{
			if( !NeedToNotifyUser() )
				return;
			Notification.Builder b = NotificationImpl.NotificationHelper.CreateSilentNotification(this);
			b.SetSmallIcon(GetSmallIcon()).SetContentTitle(Titel).SetContentText(Text).SetAutoCancel(true);
			NotificationImpl.NotificationHelper.Notify(this, b, Component.GetNextNotificationID());
		}
	}
}

namespace PlattformSpecific.Android.Widgets
{
	public abstract class CStartApplicationWithData_BaseAndroid : CStartApplicationWithData
	{
		public abstract bool GehoertZu(Intent intent);

		/// <summary>Shows the document's view, which opens the document when it appears.</summary>
		protected void StarteSimpleOnlyDataDocument(PageBaseWithProgress pg, CDocument Doc)
		{
			pg.StartNewPage(Doc.CreateView(), false);
		}
	}

	/// <summary>A tap on a row of the widget whose rows T makes.</summary>
	public abstract class CStartApplicationWithData_FromListViewWidget<T> : CStartApplicationWithData_BaseAndroid where T : WidgetListViewProvider
	{
		protected string m_ItemRefData;

		public override bool GehoertZu(Intent intent)
		{
			if( typeof(T).FullName != intent.GetStringExtra(WidgetListViewProvider.EXTRA_PROVIDER) )
				return false;
			m_ItemRefData = intent.GetStringExtra(WidgetListViewProvider.EXTRA_ITEMREF);
			return true;
		}
	}

	public class WidgetListViewItem
	{
		public readonly CWidgetData m_Data;
		public WidgetListViewItem(CWidgetData Data) { m_Data = Data; }
	}

	/// <summary>The rows of a list widget: its data state, then its entries, or one row for no access or none.</summary>
	public abstract class WidgetListViewProvider : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
	{
		public const string EXTRA_PROVIDER = "WIDGET_PROVIDER";
		public const string EXTRA_ITEMREF = "WIDGET_ITEMREF";
		public const int LAYOUT_ZEILE = 1, ID_ZEILE_TEXT = 2;

		readonly Context m_Context;
		readonly List<WidgetListViewItem> m_Items = new List<WidgetListViewItem>();

		protected WidgetListViewProvider(Context context, int appWidgetId) { m_Context = context; }

		protected abstract CDatenstandInfo GetDatenstandInfo();
		protected abstract void AddWidgetListViewItemArray(List<WidgetListViewItem> Result);
		protected abstract bool HabeZugangsErlaubnis();

		protected List<WidgetListViewItem> GetListWidgetText_JungAlt<TItem>(List<TItem> Liste) where TItem : IWidgetListItem
		{
			return Liste?.OrderByDescending(i => i.GetWidgetZeitpunkt()).Select(i => new WidgetListViewItem(i.GetWidgetData())).ToList();
		}

		public int Count { get { return m_Items.Count; } }

		public void OnDataSetChanged()
		{
			m_Items.Clear();
			m_Items.Add(new WidgetListViewItem(new CWidgetData(GetDatenstandInfo().ToString(), null, false, 0)));
			if( !HabeZugangsErlaubnis() )
			{
				m_Items.Add(new WidgetListViewItem(new CWidgetData("Kein Zugang", null, false, 0)));
				return;
			}
			List<WidgetListViewItem> Eintraege = new List<WidgetListViewItem>();
			AddWidgetListViewItemArray(Eintraege);
			if( Eintraege.Count == 0 )
				Eintraege.Add(new WidgetListViewItem(new CWidgetData("keine Einträge", null, false, 0)));
			m_Items.AddRange(Eintraege);
		}

		public RemoteViews GetViewAt(int position)
		{
			CWidgetData Data = m_Items[position].m_Data;
			RemoteViews v = new RemoteViews(m_Context.PackageName, LAYOUT_ZEILE);
			v.SetTextViewText(ID_ZEILE_TEXT, Data.Textzeile);
			Intent FillIn = new Intent();
			FillIn.PutExtra(EXTRA_PROVIDER, GetType().FullName);
			FillIn.PutExtra(EXTRA_ITEMREF, Data.ItemRefData);
			v.SetOnClickFillInIntent(ID_ZEILE_TEXT, FillIn);
			return v;
		}
	}

	public abstract class UpdateBaseTextListeWidget_Service : RemoteViewsService
	{
		protected abstract WidgetListViewProvider CreateWidgetListViewProvider(Context context, int appWidgetId);

		public override IRemoteViewsFactory OnGetViewFactory(Intent intent)
		{
			return CreateWidgetListViewProvider(this, intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, 0));
		}
	}

	/// <summary>The job that builds the views of each placed widget of its provider.</summary>
	public abstract class WidgetUpdateJobService : JobService
	{
		protected internal abstract int GetJobID();
		protected internal abstract ComponentName GetWidgetComponentName(Context context);
		protected abstract void UpdateWidget(Context context, AppWidgetManager Manager, int appWidgetId);

		public override bool OnStartJob(JobParameters jobParams)
		{
			AppWidgetManager Manager = AppWidgetManager.GetInstance(this);
			foreach( int id in Manager.GetAppWidgetIds(GetWidgetComponentName(this)) )
				UpdateWidget(this, Manager, id);
			return false;
		}

		public override bool OnStopJob(JobParameters jobParams) { return false; }
	}

	public abstract class WidgetUpdateJobService_TextList : WidgetUpdateJobService
	{
		public const int LAYOUT_LISTE = 3, ID_TITEL = 4, ID_LISTE = 5;

		protected abstract string GetTitle();
		protected abstract Type GetUpdateServiceType();
		protected abstract Type GetOnClickActivity();

		protected override void UpdateWidget(Context context, AppWidgetManager Manager, int appWidgetId)
		{
			RemoteViews v = new RemoteViews(context.PackageName, LAYOUT_LISTE);
			v.SetTextViewText(ID_TITEL, GetTitle());
			Intent Adapter = new Intent(context, GetUpdateServiceType());
			Adapter.PutExtra(AppWidgetManager.ExtraAppwidgetId, appWidgetId);
			v.SetRemoteAdapter(ID_LISTE, Adapter);
			v.SetPendingIntentTemplate(ID_LISTE, PendingIntentHelper.CreatePendingIntent(context, appWidgetId, new Intent(context, GetOnClickActivity()), PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent));
			Manager.UpdateAppWidget(appWidgetId, v);
			Manager.NotifyAppWidgetViewDataChanged(new[] { appWidgetId }, ID_LISTE);
		}
	}

	/// <summary>A widget whose update schedules its WidgetUpdateJobService for its placed widgets.</summary>
	public abstract class BaseListViewWidgetProvider : AppWidgetProvider
	{
		protected abstract WidgetUpdateJobService GetWidgetUpdateJobService();

		public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
		{
			WidgetUpdateJobService Service = GetWidgetUpdateJobService();
			JobInfo.Builder Builder = new JobInfo.Builder(Service.GetJobID(), new ComponentName(context, Java.Lang.Class.FromType(Service.GetType())));
			Builder.SetOverrideDeadline(0);
			Jobs.CJobSchedulerHelper.GetJobScheduler(context).Schedule(Builder.Build());
		}

		public void UpdateAllWidgets(Context context)
		{
			AppWidgetManager Manager = AppWidgetManager.GetInstance(context);
			int[] ids = Manager.GetAppWidgetIds(GetWidgetUpdateJobService().GetWidgetComponentName(context));
			if( ids.Length > 0 )
				OnUpdate(context, Manager, ids);
		}
	}
}

namespace PlattformSpecific.Android.IPC
{
	using PlattformSpecific.Android.Widgets;

	/// <summary>Another app asks to show the customers with a phone number.</summary>
	public abstract class CStartApplicationWithData_StarteKundeMitTelNrBase : CStartApplicationWithData_BaseAndroid
	{
		public const string ACTION = "de.belnera.MFMobil.StarteKundeMitTelNr";
		public const string EXTRA_TELNR = "TelNr";
		protected string m_TelNr;

		public override bool GehoertZu(Intent intent)
		{
			if( ACTION != intent.Action )
				return false;
			m_TelNr = intent.GetStringExtra(EXTRA_TELNR);
			return true;
		}
	}

	/// <summary>Another app hands MF Mobil a command with a text and ';'-separated file names.</summary>
	public abstract class CStartApplicationWithData_DoActionMFMobilBase : CStartApplicationWithData_BaseAndroid
	{
		public const string ACTION = "de.belnera.MFMobil.DoActionMFMobil";
		public const string EXTRA_BEFEHL = "Befehl";
		public const string EXTRA_HINWEISTEXT = "Hinweistext";
		public const string EXTRA_DATEIEN = "Dateien";
		protected string m_Befehl;
		protected string m_Hinweistext;
		protected string m_Dateien;

		public override bool GehoertZu(Intent intent)
		{
			if( ACTION != intent.Action )
				return false;
			m_Befehl = intent.GetStringExtra(EXTRA_BEFEHL);
			m_Hinweistext = intent.GetStringExtra(EXTRA_HINWEISTEXT);
			m_Dateien = intent.GetStringExtra(EXTRA_DATEIEN);
			return true;
		}
	}
}
