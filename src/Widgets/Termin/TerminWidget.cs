/*
 * Home-screen widget receiver for appointments, registered for widget update broadcasts and
 * described by its XML metadata. Before the base update runs, it registers the Google calendar
 * access through CCalendarFromOSAccess.InitialisierePlattformBeiBedarf, so the OS calendar can be
 * read. Refreshing is handed to the appointments update job service.
 */
using Android.App;
using Android.Content;
using Android.Appwidget;
using PlattformSpecific.Android.Widgets;
using MFMobil.CalendarFromOS;

namespace MFMobil.Droid.Widgets.Termin {
	[BroadcastReceiver(
		Label = "MF Termine",
		Exported = true,
		Enabled = true
	)]
	[IntentFilter(new string[] {
		"android.appwidget.action.APPWIDGET_UPDATE"
	})]
	[MetaData(
		"android.appwidget.provider",
		Resource = "@xml/xam_termin_listen_widget_info"
	)]
	public class TerminWidget : BaseListViewWidgetProvider {
		public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) {
			CCalendarFromOSAccess.InitialisierePlattformBeiBedarf(new MFMobil.Droid.CalendarFromOS.CCalendarFrom_Google_Access());
			base.OnUpdate(context, appWidgetManager, appWidgetIds);
		}
		protected override WidgetUpdateJobService GetWidgetUpdateJobService() {
			return new TerminWidgetUpdateJobService();
		}
	}
}
