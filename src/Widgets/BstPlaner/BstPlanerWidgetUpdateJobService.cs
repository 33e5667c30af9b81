/*
 * Job service that refreshes the site-planner widgets, tying together the job ID, title,
 * remote-views service and widget component. Job ID 8 must stay distinct from the other widget
 * jobs (4, 6, 7), because jobs sharing an ID replace one another.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;

using Widget = Android.Widget;
using MFMobil.Base;

using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.BstPlaner {
	[Service(
		Enabled = true,
		Exported = true,
		Permission = "android.permission.BIND_JOB_SERVICE"
	)]
	public class BstPlanerWidgetUpdateJobService : MFMobil_WidgetUpdateJobService_TextList {
		protected override int GetJobID() {
			return 8;
		}
		protected override string GetTitle() {
			return "Baustellenplaner";
		}
		protected override Type GetUpdateServiceType() {
			return typeof(BstPlanerRemoteViewsService);
		}
		protected override ComponentName GetWidgetComponentName(Context context) {
			return new ComponentName(
				context,
				Java.Lang.Class.FromType(typeof(BstPlanerWidget))
			);
		}
	}
}
