/*
 * Ties the shared background data update to this app. It passes the job service, the job
 * parameters, a fixed title text and the callback that appends the update steps to the base class.
 * It also supplies the app's current data-state info.
 */
using MFXGlobal;
using MFXGlobal.Base;
using MFXGlobal.XMLHelper;
using WebServerBase;
using WebServerBase.Assistenten;
using WebServerBase.Datenaktualisierung;
using MFMobileBase;
using MFMobileBase.Datenaktualisierung;
using MFMobileBase.Datenstände;
using PlattformSpecific.Android;
using Android.Content;
using Android.OS;
using MFMobil.Base;
using MFXGlobal.DocView;
using MFMobil.SpecialFeatures;

using MFMobileBase.Android;
using Android.App.Job;

namespace MFMobil.Droid.Jobs
{
    /// <summary>
    /// Die Klasse, die im Hintergrund durchgeführt wird
    /// </summary>
    public class CDatenaktualisierungImHintergrund_Android : CDatenaktualisierungImHintergrund_MFMobilBase_Android
    {
        /// <summary>
        /// The callback decides which update steps the background run performs. Here it comes from
        /// DatenaktualisierungImHintergrundService.
        /// </summary>
        public CDatenaktualisierungImHintergrund_Android(DatenaktualisierungImHintergrundService _jobService, JobParameters _jobParam, CAssistentSchritt_Datenaktualisierung_ImHintergrund_MFMobilBase.T_AppendAktualisierungenFct _AppendAktualisierungenFct) :
            base (_jobService, _jobParam, _AppendAktualisierungenFct, "Aktualisiere MF Mobil")
        { }

        protected override CInfoUeberDatenstandBase GetInfoUeberDatenstand()
        {
            // Returns the shared current instance, so the base class reads and updates the app's
            // live data state.
            return CInfoUeberDatenstand.Current;
        }
    }
}
