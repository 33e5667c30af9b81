/*
 * Remote-views service that feeds the appointments widget. For each widget instance it creates the
 * provider that builds the appointment rows. It is not exported and can only be bound with
 * BIND_REMOTEVIEWS.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.Termin {
	[Service(
		Permission = "android.permission.BIND_REMOTEVIEWS",
		Exported = false)]
	public class TerminRemoteViewsService : UpdateBaseTextListeWidget_Service {
		protected override WidgetListViewProvider CreateWidgetListViewProvider(Context context, int appWidgetId) {
			return new TerminWidgetListViewProvider(context, appWidgetId);
		}
	}
}
