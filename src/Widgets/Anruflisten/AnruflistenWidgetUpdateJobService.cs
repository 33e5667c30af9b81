/*
 * Job service that refreshes the office call-list widgets, tying together the job ID, title,
 * remote-views service and widget component. Job ID 6 must differ from the other widget jobs (4,
 * 7, 8), because jobs sharing an ID replace one another.
 */
using System;
using Android.App;
using Android.Content;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.Anruflisten {
	[Service(
		Enabled = true,
		Exported = true,
		Permission = "android.permission.BIND_JOB_SERVICE"
	)]
	public class AnruflistenWidgetUpdateJobService : MFMobil_WidgetUpdateJobService_TextList {
		protected override int GetJobID() {
			return 6;
		}
		protected override string GetTitle() {
			return "Büro Anrufliste";
		}
		protected override Type GetUpdateServiceType() {
			return typeof(AnruflistenRemoteViewsService);
		}
		protected override ComponentName GetWidgetComponentName(Context context) {
			return new ComponentName(
				context,
				Java.Lang.Class.FromType(typeof(AnruflistenWidget))
			);
		}
	}
}
