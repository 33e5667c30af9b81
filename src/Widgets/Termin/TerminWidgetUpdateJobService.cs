/*
 * Job service that refreshes the appointments widgets, tying together the job ID, title,
 * remote-views service and widget component. Job ID 4 must stay distinct from the other widget
 * jobs (6, 7, 8), because jobs sharing an ID replace one another.
 */
using System;
using Android.App;
using Android.Content;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.Termin {
	[Service(
		Enabled = true,
		Exported = true,
		Permission = "android.permission.BIND_JOB_SERVICE"
	)]
	public class TerminWidgetUpdateJobService : MFMobil_WidgetUpdateJobService_TextList {
		protected override int GetJobID() {
			return 4;
		}
		protected override string GetTitle() {
			return "Terminplaner";
		}
		protected override Type GetUpdateServiceType() {
			return typeof(TerminRemoteViewsService);
		}
		protected override ComponentName GetWidgetComponentName(Context context) {
			return new ComponentName(context, Java.Lang.Class.FromType(typeof(TerminWidget)));
		}
	}
}
