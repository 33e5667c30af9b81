/*
 * Remote-views service that feeds the site-planner widget. For each widget instance it creates the
 * provider that builds its rows. It is not exported and can only be bound with BIND_REMOTEVIEWS.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.BstPlaner {
	[Service(
		Permission = "android.permission.BIND_REMOTEVIEWS",
		Exported = false)]
	public class BstPlanerRemoteViewsService : UpdateBaseTextListeWidget_Service {
		protected override WidgetListViewProvider CreateWidgetListViewProvider(Context context, int appWidgetId) {
			return new BstPlanerWidgetListViewProvider(context, appWidgetId);
		}
	}
}
