/*
 * Schedules a one-shot job under id 3 that runs ErinnereAnwenderService at the next reminder time.
 * The job is cancelled when no time is given or no reminder is pending. Before scheduling, the
 * pending reminders are saved to the Stammdaten_AusstehendeErinnerungen document, which the
 * service reads when it runs. Each outcome is written to the reminder trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;

using MFMobil.Termine;
using MFMobil.Termine.Base;
using MFMobil.Termine.XMLElement;

using MFXGlobal;

namespace MFMobil.Droid.Jobs
{
    public static class CJob_ErinnereAnwender
    {
        internal const int JOB_ID = 3;

        /// <summary>
        /// Auch auf dem Main-Thread ausgeführt, da in der Methoden auf ein Document zugegriffen wird
        /// </summary>
        /// <param name="context"></param>
        public async static System.Threading.Tasks.Task UpdateJob(CErinnerungsItemArray ErinnerungsArray, DateTime? Erinnerungszeit, JobScheduler jobScheduler, Context context)
        {
            // With nothing pending, the already scheduled job is cancelled and no document is
            // saved.
            if (!Erinnerungszeit.HasValue || ErinnerungsArray.GetList().Count == 0)
            {
                CTerminErinnerungTrace.Current.WriteLine(string.Format("{0:dd.MM.yy HH:mm:ss}: Lösche zukünftigen Erinnerungsjob\n", DateTime.Now));

                jobScheduler.Cancel(JOB_ID);
                return;
            }


            // Saved before the job is scheduled, so the document already holds the list whenever
            // the job fires.
            Stammdaten_AusstehendeErinnerungen AusstehendeErinnerungen = new Stammdaten_AusstehendeErinnerungen();
            AusstehendeErinnerungen.m_AusstehendeErinnerungen.GetList().AddRange(ErinnerungsArray.GetList());
            await AusstehendeErinnerungen.OnSaveDocument();

            DateTime dtNow = DateTime.Now;
            // Milliseconds until the reminder, rounded to the nearest millisecond. For example,
            // 14:30:00 minus 14:29:58.2 gives 1800; a reminder time in the past gives a negative
            // value.
            long Zeitspanne = (long)(0.5 + (Erinnerungszeit.Value - dtNow).TotalMilliseconds);

            // Reusing JOB_ID replaces any previously scheduled reminder job, so only the latest
            // reminder time stays scheduled.
            JobInfo.Builder Builder = new JobInfo.Builder(JOB_ID, new Android.Content.ComponentName(context, Java.Lang.Class.FromType(typeof(ErinnereAnwenderService))));
            // Eintrag bleibt nach Systemneustart erhalten.

            Builder.SetPersisted(true);
            // Wenn dieser Modus gesetzt wird, kann kein Periodic verwendet werden
            Builder.SetMinimumLatency(Zeitspanne);

            // das setzt eine Mindestlatenz von mind. 5 Sekunden voraus
            Builder.SetOverrideDeadline(Zeitspanne);

            // The trace text is started before scheduling so the result or exception can be
            // appended and written in one entry.
            StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0:dd.MM.yy HH:mm:ss}: Starte Job mit Deadline in {1} ms um {2:HH:mm}\n", DateTime.Now, Zeitspanne, Erinnerungszeit.Value);
            CTerminErinnerungTrace.UpdateInfo_ErinnerungenInZukunft(sb, ErinnerungsArray);

            JobInfo jobInfo = Builder.Build();
            try
            {
                int Result = jobScheduler.Schedule(jobInfo);
                CObject.ASSERT(Result == JobScheduler.ResultSuccess);

                if (Result == JobScheduler.ResultSuccess)
                {
					sb.Append ("Job erfolgreich angelegt\n");
                }
                else
                {
                    sb.AppendFormat("Job nicht angelegt. Fehlercode: {0}\n", Result);
                }
            }
            catch (Exception Ex)
            {
                sb.AppendFormat("Exception bei Anlegen des Jobs\n{0}", Ex.Message);
            }

            CTerminErinnerungTrace.Current.WriteLine(sb.ToString());
        }
    }
}
