/*
 * Runs the background data update as an Android job service. The base class calls the hooks here
 * for platform setup, the icon and the network-config interval. StarteBkHintergrundAktualisierung
 * builds a CDatenaktualisierungImHintergrund_Android and starts it. The callback passed in appends
 * all MF Mobil update steps with index updating in background mode. If the run cannot be set up,
 * the job is finished at once.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using MFXGlobal;
using MFXGlobal.Base;
using MFXGlobal.XMLHelper;
using WebServerBase;
using WebServerBase.Assistenten;
using WebServerBase.Datenaktualisierung;

using MFMobileBase.Android;
using PlattformSpecific.Android;
using PlattformSpecific.Android.Jobs;

using MFMobileBase.Datenaktualisierung;

using MFMobil.Base;

namespace MFMobil.Droid.Jobs
{
    /// <summary>
    /// Service für die Datenaktualisierung im Hintergrund - i.b.s. nach Systemneustart
    /// </summary>
    [Service(Enabled = true, Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class DatenaktualisierungImHintergrundService : DatenaktualisierungImHintergrundServiceBase
    {
        /// <summary>
        /// Hier sollte nur für den spezifischen Fall initialisiert werden.
        /// Normalerweise ist Main schon einmal aufgerufen worden
        /// </summary>
        protected override void InitialisierePlattform()
        {
            // Initialises the platform with null for runs where the app's main entry has not been
            // executed.
            CBasisInitialisierung.InitialisierePlattform(null);
        }

        protected override int GetSmallIcon()
        {
            return Resource.Drawable.ic_menu_refresh_white;
        }

        protected override int GetNetworkConfigAktualisierungZeitspanneInMinuten()
        {
            // The update interval comes from the network config as a whole number of minutes.
            return CDatenaktualisierungNetworkConfig.Current.m_AktualisierungZeitspanneInMinuten.m_Value;
        }

        protected override void StarteBkHintergrundAktualisierung(JobParameters jobParam)
        {
            CDatenaktualisierungImHintergrund_MFMobilBase_Android Aktualisierung = CreateAktualisierungImHintergrundTask(jobParam);
            bool SetupImHintergrund = Aktualisierung.StartNow();
            // When StartNow reports that nothing was set up in the background, the job is finished
            // here so it is released for the next run.
            if (!SetupImHintergrund)
            {
                // so auch Anfahrt Job1 wieder frei für die nächste
                OnAktualisierungFinished(jobParam);
            }
        }

        protected virtual void AppendAlleMFMobilAktualisierungen(CAssistentSchritt_DatenaktualisierungBase AssistentSchritt, List<CDatenaktualisierungBase> Array)
        {
            // Ja_ImHintergrund selects index updating in background mode for every appended step.
            CMFMobilAktualisierungen.AppendAlleMFMobilAktualisierungen(AssistentSchritt, Array, T_AktualisiereIndexDB.Ja_ImHintergrund);
        }

        protected CDatenaktualisierungImHintergrund_Android CreateAktualisierungImHintergrundTask(JobParameters jobParam)
        {
            // The lambda calls the virtual method, so a subclass override decides which update
            // steps are appended.
            return new CDatenaktualisierungImHintergrund_Android(this, jobParam,
                (CAssistentSchritt_DatenaktualisierungBase Assistent, List<CDatenaktualisierungBase> Array) =>
                {
                    AppendAlleMFMobilAktualisierungen(Assistent, Array);
                });
        }

    }
}
