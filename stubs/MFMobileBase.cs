// Small working replacement for the maker's library MFMobileBase: the data states document, the background data
// update step and, for Android, its job, its job service base, the task that runs it and the widget hook.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App.Job;
using Android.Content;
using MFXGlobal.Base;
using WebServerBase.Assistenten;
using WebServerBase.Datenaktualisierung;

namespace MFMobileBase.Datenstände
{
	/// <summary>The document that keeps when each module's data last came from the server.</summary>
	public abstract class CInfoUeberDatenstandBase : MFXGlobal.DocView.CDocument
	{
		protected CInfoUeberDatenstandBase(string Dateiname) : base(Dateiname) { }
	}
}

namespace MFMobileBase.Datenaktualisierung
{
	public enum T_AktualisiereIndexDB { Nein, Ja, Ja_ImHintergrund }

	public class CAssistentSchritt_Datenaktualisierung_ImHintergrund_MFMobilBase : CAssistentSchritt_DatenaktualisierungBase
	{
		public delegate void T_AppendAktualisierungenFct(CAssistentSchritt_DatenaktualisierungBase AssistentSchritt, List<CDatenaktualisierungBase> Array);
	}
}

namespace MFMobileBase.Android
{
	using MFMobileBase.Datenaktualisierung;
	using MFMobileBase.Datenstände;
	using PlattformSpecific.Android.Jobs;

	public static class CJob_DatenaktualisierungHintergrund_MFMobileBase
	{
		public const int JOB_ID = 1;

		public static void UpdateJob(JobScheduler jobScheduler, Context context, int IntervallInMinuten, Type ServiceType)
		{
			JobInfo.Builder Builder = new JobInfo.Builder(JOB_ID, new ComponentName(context, Java.Lang.Class.FromType(ServiceType)));
			Builder.SetPeriodic(IntervallInMinuten * 60 * 1000L);
			Builder.SetPersisted(true);
			MFXGlobal.CObject.ASSERT(jobScheduler.Schedule(Builder.Build()) == JobScheduler.ResultSuccess);
		}
	}

	/// <summary>The data update job: runs at most once in the network config's period and tells the user.</summary>
	public abstract class DatenaktualisierungImHintergrundServiceBase : AktualisierungImHintergrundServiceBase
	{
		static DateTime? m_LastStartZeit;

		protected abstract int GetNetworkConfigAktualisierungZeitspanneInMinuten();
		protected override int GetSekundenPeriodischeAktualisierung() { return GetNetworkConfigAktualisierungZeitspanneInMinuten() * 60; }
		protected override DateTime? GetLastStartZeit() { return m_LastStartZeit; }
		protected override void SetLastStartZeit(DateTime? NewValue) { m_LastStartZeit = NewValue; }
		protected override bool NeedToNotifyUser() { return true; }
	}

	/// <summary>Runs the appended updates in the background, records the data state, updates the widgets of each
	/// update and then finishes the job.</summary>
	public abstract class CDatenaktualisierungImHintergrund_MFMobilBase_Android
	{
		readonly AktualisierungImHintergrundServiceBase m_JobService;
		readonly JobParameters m_JobParam;
		readonly CAssistentSchritt_Datenaktualisierung_ImHintergrund_MFMobilBase.T_AppendAktualisierungenFct m_AppendFct;
		readonly string m_Titel;

		protected CDatenaktualisierungImHintergrund_MFMobilBase_Android(AktualisierungImHintergrundServiceBase _jobService, JobParameters _jobParam,
			CAssistentSchritt_Datenaktualisierung_ImHintergrund_MFMobilBase.T_AppendAktualisierungenFct _AppendFct, string _Titel)
		{
			m_JobService = _jobService;
			m_JobParam = _jobParam;
			m_AppendFct = _AppendFct;
			m_Titel = _Titel;
		}

		protected abstract CInfoUeberDatenstandBase GetInfoUeberDatenstand();

		/// <returns>false when there is nothing to do</returns>
		public bool StartNow()
		{
			CAssistentSchritt_Datenaktualisierung_ImHintergrund_MFMobilBase Schritt = new CAssistentSchritt_Datenaktualisierung_ImHintergrund_MFMobilBase();
			List<CDatenaktualisierungBase> Aktualisierungen = new List<CDatenaktualisierungBase>();
			m_AppendFct(Schritt, Aktualisierungen);
			if( Aktualisierungen.Count == 0 )
				return false;

			Task.Run(async () =>
			{
				await Schritt.FuehreAus(Aktualisierungen);
				await GetInfoUeberDatenstand().OnSaveDocument();
				foreach( CDatenaktualisierungBase A in Aktualisierungen )
					CSpecialFeatures_MFMobileBase_Android.m_Current?.UpdateWidgets(A);
				m_JobService.NotifyUser(m_Titel, string.Join("\n", Schritt.m_Meldungen));
				m_JobService.OnAktualisierungFinished(m_JobParam);
			});
			return true;
		}
	}

	public abstract class CSpecialFeatures_MFMobileBase_Android
	{
		public static CSpecialFeatures_MFMobileBase_Android m_Current;

		protected CSpecialFeatures_MFMobileBase_Android() { m_Current = this; }

		public abstract void UpdateWidgets(IDatenaktualisierungBase Datenaktualisierung);
	}
}
