/*
 * Schedules the periodic reminder refresh job, which runs AktualisierungErinnerungenService at a
 * fixed interval under job id 2. The job is persisted across reboots. A failed schedule only
 * triggers the assertion, and any exception is ignored.
 */
using System;

using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using MFXGlobal;

namespace MFMobil.Droid.Jobs
{
    public static class CJob_AktualisierungErinnerungen
    {
        private const int JOB_ID = 2;

        /// <summary>
        /// 2 Stunden Zyklus
        /// </summary>
        public static void UpdateJob(JobScheduler jobScheduler, Context context)
        {
            // 7200 seconds × 1000 gives 7,200,000 ms, the two-hour period passed to SetPeriodic.
            int CycleInMillis = AktualisierungErinnerungenService.SekundenPeriodischeAktualisierung * 1000;
            JobInfo.Builder Builder = new JobInfo.Builder(JOB_ID, new Android.Content.ComponentName(context, Java.Lang.Class.FromType(typeof(AktualisierungErinnerungenService))));
            // Mit diesem Modus wird der Job periodisch ausgef.
            Builder.SetPeriodic(CycleInMillis);

            // Eintrag bleibt nach Systemneustart erhalten.
            Builder.SetPersisted(true);

            JobInfo jobInfo = Builder.Build();
            try
            {
				// Scheduling with the same job id replaces any existing job with that id, so
				// calling this again does not add a second periodic job.
				bool IsOK = jobScheduler.Schedule(jobInfo) == JobScheduler.ResultSuccess;

                CObject.ASSERT(IsOK);
            }
            catch (Exception)
            {
            }
        }
    }
}
