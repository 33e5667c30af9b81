using System;
using System.Threading.Tasks;

using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;



using PlattformSpecific.Android;
using PlattformSpecific.Android.Jobs;

using MFMobil.Termine;
using MFMobil.Termine.XMLElement;
using MFMobil.Termine.Base;

using PlattformSpecific.Android.Base;
using PlattformSpecific.Android.NotificationImpl;

namespace MFMobil.Droid.Jobs
{
	/// <summary>
	/// Service für die Aktualisierung der Anwender Erinnerungen - i.b.s. nach Systemneustart
	/// </summary>
	[Service(Enabled = true, Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
	public class AktualisierungErinnerungenService : AktualisierungImHintergrundServiceBase
	{
		/// <summary>
		/// 2 Stunden periodische Aktualisierung
		/// </summary>
		public const int SekundenPeriodischeAktualisierung = 120 * 60;

		/// <summary>
		/// Hier sollte nur für den spezifischen Fall initialisiert werden.
		/// Normalerweise ist Main schon einmal aufgerufen worden
		/// </summary>
		protected override void InitialisierePlattform()
		{
			// Passing null initialises the platform without an activity, because a job started
			// after a reboot may run before the app's main entry point has run.
			CBasisInitialisierung.InitialisierePlattform(null);
		}

		protected override int GetSmallIcon()
		{
			return Resource.Drawable.ic_menu_refresh_white;
		}

		/// <summary>
		/// Die Zeitspanne in der der Hintergrundjob erneut gestartet werden darf
		/// </summary>
		/// <returns></returns>
		protected override int GetSekundenPeriodischeAktualisierung()
		{
			return SekundenPeriodischeAktualisierung;
		}


		/// <summary>
		/// Static, so the last start time is shared by every instance of this service within the
		/// process, and it is lost when the process dies.
		/// </summary>
		static DateTime? m_LastStartZeit;
		protected override DateTime? GetLastStartZeit()
		{
			return m_LastStartZeit;
		}

		protected override void SetLastStartZeit(DateTime? NewValue)
		{
			m_LastStartZeit = NewValue;
		}

		protected override bool NeedToNotifyUser()
		{
			// Wird erst später bei der Erinnerung angezeigt
			return false;
		}

		/// <summary>
		/// Die Erinnerung wird synchron aktualisisert
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public async static Task UpdateNow(Context context)
		{
			CErinnerungsItemArray Array = new CErinnerungsItemArray();
			CErinnerungsItemArray ErinnerungenInZukunft = new CErinnerungsItemArray();
			DateTime? BestZeitstempel;
			// BuildErinnerungen splits the reminders into those due now and those still in the
			// future, and returns the earliest future time in BestZeitstempel.
			CErinnerungsAktualisierung.BuildErinnerungen(Array, ErinnerungenInZukunft, out BestZeitstempel, T_BuildErinnerungen_Art.Erinnerungen);

			// Reminders that are due are shown before the follow-up job is scheduled, so the next
			// job only covers the future ones.
			await ErinnereAnwender(Array);

			await CJob_ErinnereAnwender.UpdateJob(ErinnerungenInZukunft, BestZeitstempel, CJobSchedulerHelper.GetJobScheduler(context), context);
		}

		/// <summary>
		/// The work runs on a pool thread so that the job callback returns at once;
		/// OnAktualisierungFinished is only called after UpdateNow has completed or failed.
		/// </summary>
		protected override void StarteBkHintergrundAktualisierung(Android.App.Job.JobParameters jobParam)
		{
			Task.Run(
				async () =>
				{
					try
					{
						await UpdateNow(this);
					}
					finally
					{
						OnAktualisierungFinished(jobParam);
					}
				});
		}

		public async static Task ErinnereAnwender(CErinnerungsItemArray Array)
		{
			if (Array == null)
				return;

			if (Array.GetList() == null)
				return;

			if (Array.GetList().Count == 0)
				return;

			// Aktualisiere fills this array only with reminders not yet recorded as executed, so a
			// reminder is not shown twice across runs.
			CErinnerungsItemArray NeueErinnerungenArray = new CErinnerungsItemArray();

			Stammdaten_AusgefuehrteErinnerungen AusgefuehrteErinnerungen = new Stammdaten_AusgefuehrteErinnerungen();
			await AusgefuehrteErinnerungen.OnOpenDocument();
			await AusgefuehrteErinnerungen.Aktualisiere(Array, NeueErinnerungenArray);

			Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			foreach (CErinnerungsItem Eintrag in NeueErinnerungenArray.GetList())
			{
				bool IstFeiertagEintag = Eintrag.m_XmlTempIstFeiertagEintrag.Value;
				// Each notification gets a new ID, so several reminders from one run do not
				// replace each other; as request code it gives each its own pending intent.
				int NextID = Component.GetNextNotificationID();
				// Anniversary entries get a silent notification; appointments get sound, vibration
				// and light.
				Notification.Builder builder = IstFeiertagEintag ? NotificationHelper.CreateSilentNotification(context) : NotificationHelper.CreateNotificationBuilderWithSoundVibrationAndLight(context);

				if (builder != null)
				{
					builder.SetSmallIcon(Resource.Drawable.MFEinsatzPlanung32x32);
					builder.SetContentTitle(IstFeiertagEintag ? "MF Jahrestag" : "MF Termin");

					builder.SetContentText(Eintrag.GetAnwenderErinnerungText());
					builder.SetAutoCancel(true);
				}

				// Auf Jahrestag wird bei Antippen der Notification nicht reagiert!
				if (!Eintrag.m_XmlTempIstFeiertagEintrag.Value)
				{
					// The same OneShot pending intent is used for both tap and swipe-away, so
					// either action starts MainActivity with the data that switches this reminder
					// off.
					Intent LaunchIntent = new Intent(context, typeof(MainActivity));

					CStartApplicationWithData_ErinnerungAusschalten AppWithData = new CStartApplicationWithData_ErinnerungAusschalten(Eintrag);
					AppWithData.SaveTo(LaunchIntent);

					PendingIntent pendingLaunchIntent = PendingIntentHelper.CreatePendingIntent(context, NextID, LaunchIntent, PendingIntentFlags.Immutable | PendingIntentFlags.OneShot);

					// Tapping on the notification should lead to App-page-side
					if (builder != null)
					{
						builder.SetContentIntent(pendingLaunchIntent);

						// Delete Content Intent. This intent is fired if the user swipes the notification off the screen.
						builder.SetDeleteIntent(pendingLaunchIntent);
					}
				}

				if (builder != null)
				{
					NotificationHelper.Notify(context, builder, NextID);
				}
			}
		}
    }
}
