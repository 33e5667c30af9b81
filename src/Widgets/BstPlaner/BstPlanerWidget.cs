/*
 * Home-screen widget receiver for the site planner. It is registered for widget update broadcasts
 * and described by its XML metadata. Refreshing is handed to the site-planner update job service
 * that it returns.
 */
using Android.App;
using Android.Content;
using Android.Appwidget;

using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.BstPlaner {
	[BroadcastReceiver(
		Label = "MF BstPlaner",
		Exported = true,
		Enabled = true
	)]
	[IntentFilter(new string[] {
		"android.appwidget.action.APPWIDGET_UPDATE"
	})]
	[MetaData(
		"android.appwidget.provider",
		Resource = "@xml/xam_bstplaner_listen_widget_info"
	)]
	public class BstPlanerWidget : BaseListViewWidgetProvider {
		protected override WidgetUpdateJobService GetWidgetUpdateJobService() {
			return new BstPlanerWidgetUpdateJobService();
		}
	}
}
