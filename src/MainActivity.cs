/*
 * Main launcher activity, which also receives shares of any MIME type and the two app-specific
 * actions. OnCreate sets the layouts, runs the shared platform setup, installs calendar access,
 * hooks up the reminder-status callback and loads the Forms app. The app receives the start
 * handler that Create chose for the launching intent. UpdateJobs schedules the background data
 * refresh at the configured interval, plus the reminder refresh job.
 */
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.OS;
using PlattformSpecific.Android;
using System;

namespace MFMobil.Droid
{
	[IntentFilter(new[] { global::Android.Content.Intent.ActionSend }, Categories = new[] { global::Android.Content.Intent.CategoryDefault }, DataMimeType = "*/*")]
	[IntentFilter(new[] { global::Android.Content.Intent.ActionSendMultiple }, Categories = new[] { global::Android.Content.Intent.CategoryDefault }, DataMimeType = "*/*")]
	[IntentFilter(new[] { "de.belnera.MFMobil.StarteKundeMitTelNr" }, Categories = new[] { global::Android.Content.Intent.CategoryDefault })]
	[IntentFilter(new[] { "de.belnera.MFMobil.DoActionMFMobil" }, Categories = new[] { global::Android.Content.Intent.CategoryDefault })]
	[Activity(Label = "MFMobil", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class MainActivity : AndroidMainActivity
	{
		public MainActivity()
		{
			// Set in the constructor, so the static field always points to the most recently
			// created instance.
			m_Current = this;
		}
		public override void UpdateJobs(JobScheduler jobScheduler)
		{
			int JobIntervallInMinuten = MFMobil.Base.CDatenaktualisierungNetworkConfig.Current.m_AktualisierungZeitspanneInMinuten.m_Value;
			MFMobileBase.Android.CJob_DatenaktualisierungHintergrund_MFMobileBase.UpdateJob(jobScheduler, this, JobIntervallInMinuten, typeof(MFMobil.Droid.Jobs.DatenaktualisierungImHintergrundService) );

			MFMobil.Droid.Jobs.CJob_AktualisierungErinnerungen.UpdateJob(jobScheduler, this);
		}

		Xamarin.Forms.Application m_App;
		public static MainActivity m_Current;
		protected override void OnCreate(Bundle bundle)
		{
			// These layouts are set before base.OnCreate so the base can use them.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(bundle);

			// Registers this activity and runs the one-time setup before the calendar, reminder
			// and app steps below.
			CBasisInitialisierung.InitialisierePlattform(this, bundle );

			MFMobil.CalendarFromOS.CCalendarFromOSAccess.InitialisierePlattform(new CalendarFromOS.CCalendarFrom_Google_Access());
			// Internes Event verdrahten
			MFMobil.Termine.CTerminErinnerungTrace.Current.m_CurrentReminderInformation = GetCurrentReminderInformation;

			m_App = CreateApp(bundle);
			LoadApplication(m_App);
		}
		void GetCurrentReminderInformation(Xamarin.Forms.FormattedString str)
		{
			try
			{
				var js = PlattformSpecific.Android.Jobs.CJobSchedulerHelper.GetJobScheduler(PlattformSpecific.Android.CGlobalContextVerwaltung_Android.GetLastContext());
				JobInfo ji = js.GetPendingJob(Jobs.CJob_ErinnereAnwender.JOB_ID);
				if( ji == null )
				{
					str.Spans.Add(new Xamarin.Forms.Span
					{
						Text = "z.Zt. keine zukünftigen Erinnerungsjobs geplant."
					});
				}
				else
				{
					// Converts the job's maximum delay from ms to hours. For example, 5,400,000 /
					// 3,600,000 = 1.5, so the job is shown at now plus 90 minutes, counted from
					// now rather than from when it was scheduled.
					double AddStunden = (double)ji.MaxExecutionDelayMillis / (60 * 60 * 1000);
					DateTime StartZeit = DateTime.Now;
					StartZeit = StartZeit.AddHours(AddStunden);
					str.Spans.Add(new Xamarin.Forms.Span
					{
						Text = string.Format("nächster Erinnerungsjob läuft um {0:HH:mm}", StartZeit)
					});
				}
			}
			catch (Exception ex)
			{
				// On failure, the text is marked as not implemented, and the exception message and
				// stack trace are appended for display.
				MFMobil.Termine.CTerminErinnerungTrace.SetNichtImplementiert(str);
				str.Spans.Add(new Xamarin.Forms.Span
				{
					Text = ex.Message
				});
				str.Spans.Add(new Xamarin.Forms.Span
				{
					Text = ex.StackTrace
				});
			}
		}
		protected virtual Xamarin.Forms.Application CreateApp(Bundle bundle)
		{
			// Only the intent that created the activity is examined, and Create may return null.
			return new App( CStartApplicationWithData_AndroidMain.Create(this.Intent) );
		}
	}
}
