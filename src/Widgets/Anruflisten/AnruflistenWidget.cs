/*
 * Home-screen widget receiver for the office call list. It is registered for widget update
 * broadcasts and described by its XML metadata. Refresh work is handed to the call-list update job
 * service that it returns.
 */
using Android.App;
using Android.Content;
using Android.Appwidget;

using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.Anruflisten {
	[BroadcastReceiver(
		Label = "MF Anrufe Büro",
		Exported = true,
		Enabled = true
	)]
	[IntentFilter(new string[] {
		"android.appwidget.action.APPWIDGET_UPDATE"
	})]
	[MetaData(
		"android.appwidget.provider",
		Resource = "@xml/xam_anruflisten_widget_info"
	)]
	public class AnruflistenWidget : BaseListViewWidgetProvider {
		protected override WidgetUpdateJobService GetWidgetUpdateJobService() {
			return new AnruflistenWidgetUpdateJobService();
		}
	}
}
