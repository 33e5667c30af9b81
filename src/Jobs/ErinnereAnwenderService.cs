using System;

using Android.App;
using Android.App.Job;

using MFMobil.SpecialFeatures;
using MFMobil.Termine.Base;
using MFMobil.Termine.XMLElement;

namespace MFMobil.Droid.Jobs
{
    /// <summary>
    /// Service für die Anwender Erinnerung - i.b.s. nach Systemneustart
    /// </summary>
    [Service(Enabled = true, Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class ErinnereAnwenderService : JobService
    {
        /// <summary>
        /// Hintergrund-Job ist zum Erinnern des Anwenders an einen bestimmte Aktion, z.B. Termin
        /// </summary>
        /// <returns>true wenn der Service noch läuft</returns>
        public override bool OnStartJob(JobParameters jobParams)
        {
            var BkTask = System.Threading.Tasks.Task.Run(
                async () =>
                {
                    // als Dokument updaten
                    Stammdaten_AusstehendeErinnerungen AusstehendeErinnerungen = new Stammdaten_AusstehendeErinnerungen();
                    await AusstehendeErinnerungen.OnOpenDocument();
                    CErinnerungsItemArray Array = new CErinnerungsItemArray();
                    // The pending list is copied and then cleared and saved, so the same reminders
                    // are not picked up by a later run.
                    Array.GetList().AddRange(AusstehendeErinnerungen.m_AusstehendeErinnerungen.GetList());
                    AusstehendeErinnerungen.m_AusstehendeErinnerungen.GetList().Clear();
                    await AusstehendeErinnerungen.OnSaveDocument();

                    // im Anschluss alle erinnerungen updaten, es kann ja zwischenzeitlich neue geben
                    await CSpecialFeatures.UpdateErinnerungen();

                    await AktualisierungErinnerungenService.ErinnereAnwender(Array);

                    // wantsReschedule is false because the work has completed and the next run is
                    // scheduled again during the update.
                    JobFinished(jobParams, false);
                });

            // Returning true tells JobScheduler that the work continues on the background task
            // until JobFinished is called.
            return true;
        }

        /// <returns>Wird der Job neu gestart?</returns>
        public override bool OnStopJob(JobParameters jobParams)
        {
            // Returning true asks the system to reschedule the job if it is stopped before
            // JobFinished.
            return true;
        }
    }
}
