/*
 * Job service that refreshes the internal-mail widgets, tying together the job ID, title,
 * remote-views service and widget component. Job ID 7 must stay distinct from the other widget
 * jobs (4, 6, 8), because jobs sharing an ID replace one another.
 */
using System;
using Android.App;
using Android.Content;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.InterneMail {
	[Service(
		Enabled = true,
		Exported = true,
		Permission = "android.permission.BIND_JOB_SERVICE"
	)]
	public class InterneMailWidgetUpdateJobService : MFMobil_WidgetUpdateJobService_TextList {
		protected override int GetJobID() {
			return 7;
		}
		protected override string GetTitle() {
			return "interne Mails";
		}
		protected override Type GetUpdateServiceType() {
			return typeof(InterneMailRemoteViewsService);
		}
		protected override ComponentName GetWidgetComponentName(Context context) {
			return new ComponentName(
				context,
				Java.Lang.Class.FromType(typeof(InterneMailWidget))
			);
		}
	}
}
