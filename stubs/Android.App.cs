// Stand-in for the Android host's app layer (Android.App, Android.App.Job): the application context, activities,
// services, notifications, pending intents and the job scheduler. What the device would post to its main thread
// runs at once on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public class Application : Context
	{
		public static Context Context { get; } = new Application();
		public static readonly HashSet<string> m_GrantedPermissions = new HashSet<string>();
		public static readonly HashSet<string> m_InstalledActions = new HashSet<string>();
		public static readonly List<string> m_StartedApps = new List<string>();
		public static Activity m_CurrentActivity;

		public static IEnumerable<Type> AppTypes()
		{
			return System.Reflection.Assembly.Load("MFMobil.Droid").GetTypes();
		}

		public static Type FindActivity(string action)
		{
			return AppTypes().FirstOrDefault(t => t.IsDefined(typeof(ActivityAttribute), false) && t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
				.Cast<IntentFilterAttribute>().Any(f => f.m_Actions.Contains(action)));
		}
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		/// <summary>
		/// Only sets IsFinishing. No OnPause, OnStop or OnDestroy follows, unlike Android, which
		/// ends the activity and those below it in the task.
		/// </summary>
		public void FinishAffinity() { IsFinishing = true; }

		public Android.Content.PM.Permission CheckSelfPermission(string permission)
		{
			return Application.m_GrantedPermissions.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
		}

		/// <summary>Answers at once from the permissions the host granted.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

		/// <summary>What the host does to start an activity: create it, give it its intent, OnCreate(null), OnResume().</summary>
		public static Activity Launch(Type type, Intent intent)
		{
			Activity a = (Activity)Activator.CreateInstance(type);
			a.Intent = intent;
			Application.m_CurrentActivity = a;
			a.OnCreate(null);
			a.OnResume();
			return a;
		}
	}

	public class Service : Context { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Permission { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public readonly string[] m_Actions;
		public IntentFilterAttribute(string[] actions) { m_Actions = actions; }
		public string[] Categories { get; set; }
		public string DataMimeType { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { }
		public string Resource { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class PermissionAttribute : Attribute
	{
		public string Name { get; set; }
		public Android.Content.PM.Protection ProtectionLevel { get; set; }
	}

	[Flags]
	public enum PendingIntentFlags { Mutable = 0x2000000, Immutable = 0x4000000, UpdateCurrent = 0x8000000, OneShot = 0x40000000 }

	public class PendingIntent : Java.Lang.Object
	{
		static readonly List<PendingIntent> m_Live = new List<PendingIntent>();
		public Intent m_Intent;
		int m_RequestCode;

		/// <summary>An intent with the request code, action, data and component of a live one gets that one back, with
		/// its first extras unless UpdateCurrent replaces them.</summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			// Matching ignores type and categories, and OneShot has no effect. On Android a
			// OneShot intent can be sent only once.
			PendingIntent p = m_Live.FirstOrDefault(x => x.m_RequestCode == requestCode && x.m_Intent.Action == intent.Action
				&& Equals(x.m_Intent.Data?.m_Value, intent.Data?.m_Value) && Equals(x.m_Intent.Component?.m_Value, intent.Component?.m_Value));
			if( p == null )
				m_Live.Add(p = new PendingIntent { m_RequestCode = requestCode, m_Intent = intent });
			else if( flags.HasFlag(PendingIntentFlags.UpdateCurrent) )
				p.m_Intent = intent;
			return p;
		}

		/// <summary>Starts the activity, with the extras of a fill-in intent merged in.</summary>
		public void Send(Intent fillIn = null)
		{
			Intent i = new Intent(m_Intent);
			if( fillIn != null )
				i.FillIn(fillIn);
			Application.Context.StartActivity(i);
		}
	}

	[Flags]
	public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

	public class Notification
	{
		public string m_Title, m_Text;
		public int m_Icon;
		public bool m_AutoCancel;
		public NotificationDefaults m_Defaults;
		public PendingIntent m_ContentIntent, m_DeleteIntent;

		public class Builder
		{
			readonly Notification m_N = new Notification();
			public Builder(Context context) { }
			public Builder SetSmallIcon(int icon) { m_N.m_Icon = icon; return this; }
			public Builder SetContentTitle(string title) { m_N.m_Title = title; return this; }
			public Builder SetContentText(string text) { m_N.m_Text = text; return this; }
			public Builder SetAutoCancel(bool autoCancel) { m_N.m_AutoCancel = autoCancel; return this; }
			public Builder SetDefaults(NotificationDefaults defaults) { m_N.m_Defaults = defaults; return this; }
			public Builder SetContentIntent(PendingIntent intent) { m_N.m_ContentIntent = intent; return this; }
			public Builder SetDeleteIntent(PendingIntent intent) { m_N.m_DeleteIntent = intent; return this; }
			public Notification Build() { return m_N; }
		}
	}

	/// <summary>Keeps the posted notifications by id until the host taps or swipes them.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly NotificationManager m_Current = new NotificationManager();
		public readonly SortedDictionary<int, Notification> m_Shown = new SortedDictionary<int, Notification>();

		public static NotificationManager FromContext(Context context) { return m_Current; }
		public void Notify(int id, Notification notification) { m_Shown[id] = notification; }
		public void Cancel(int id) { m_Shown.Remove(id); }
	}
}

namespace Android.App.Job
{
	public class JobInfo : Java.Lang.Object
	{
		public int Id { get; private set; }
		public ComponentName Service { get; private set; }
		public bool IsPeriodic { get; private set; }
		public bool IsPersisted { get; private set; }
		public long IntervalMillis { get; private set; }
		public long MinLatencyMillis { get; private set; }
		public long MaxExecutionDelayMillis { get; private set; }

		public class Builder
		{
			readonly JobInfo m_J = new JobInfo();
			public Builder(int jobId, ComponentName service) { m_J.Id = jobId; m_J.Service = service; }
			/// <summary>
			/// The interval is kept as given. Android raises a periodic interval below its minimum
			/// of 15 minutes to that minimum.
			/// </summary>
			public Builder SetPeriodic(long intervalMillis) { m_J.IsPeriodic = true; m_J.IntervalMillis = intervalMillis; return this; }
			public Builder SetPersisted(bool persisted) { m_J.IsPersisted = persisted; return this; }
			public Builder SetMinimumLatency(long millis) { m_J.MinLatencyMillis = millis; return this; }
			public Builder SetOverrideDeadline(long millis) { m_J.MaxExecutionDelayMillis = millis; return this; }
			/// <summary>
			/// Build checks nothing. Android throws for a periodic job with a minimum latency or
			/// deadline, and for a job without any constraint.
			/// </summary>
			public JobInfo Build() { return m_J; }
		}
	}

	public class JobParameters : Java.Lang.Object
	{
		public int JobId { get; internal set; }
		internal readonly ManualResetEventSlim m_Finished = new ManualResetEventSlim();
	}

	public abstract class JobService : Service
	{
		public abstract bool OnStartJob(JobParameters jobParams);
		public abstract bool OnStopJob(JobParameters jobParams);
		/// <summary>
		/// wantsReschedule is ignored. On Android, true makes the job run again after a back-off.
		/// </summary>
		public void JobFinished(JobParameters jobParams, bool wantsReschedule) { jobParams.m_Finished.Set(); }
	}

	/// <summary>Keeps the scheduled jobs by id; the host runs one by creating its service.</summary>
	public class JobScheduler : Java.Lang.Object
	{
		public const int ResultSuccess = 1;
		public const int ResultFailure = 0;
		internal static readonly JobScheduler m_Current = new JobScheduler();
		readonly SortedDictionary<int, JobInfo> m_Jobs = new SortedDictionary<int, JobInfo>();

		/// <summary>
		/// Always reports success and runs no checks, unlike Android, which can refuse a job.
		/// </summary>
		public int Schedule(JobInfo job) { lock( m_Jobs ) m_Jobs[job.Id] = job; return ResultSuccess; }
		public void Cancel(int jobId) { lock( m_Jobs ) m_Jobs.Remove(jobId); }
		public JobInfo GetPendingJob(int jobId) { lock( m_Jobs ) return m_Jobs.TryGetValue(jobId, out JobInfo j) ? j : null; }
		public IList<JobInfo> AllPendingJobs { get { lock( m_Jobs ) return m_Jobs.Values.ToList(); } }

		/// <summary>Runs the job: a one-shot job is dropped as it starts, a periodic one stays. Waits until JobFinished.</summary>
		public bool Run(int jobId)
		{
			JobInfo job = GetPendingJob(jobId);
			if( job == null )
				return false;
			if( !job.IsPeriodic )
				Cancel(jobId);
			JobService service = (JobService)Activator.CreateInstance(job.Service.m_Class.m_Type);
			JobParameters p = new JobParameters { JobId = jobId };
			// If JobFinished does not come within 60 seconds, the wait simply ends. OnStopJob is
			// never called, unlike Android, which stops an overrunning job through it.
			if( service.OnStartJob(p) )
				p.m_Finished.Wait(TimeSpan.FromSeconds(60));
			return true;
		}
	}
}
