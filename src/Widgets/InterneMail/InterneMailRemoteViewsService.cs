/*
 * Remote-views service that feeds the internal-mail widget. For each widget instance it creates
 * the provider that builds the mail rows. It is not exported and can only be bound with
 * BIND_REMOTEVIEWS.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.InterneMail {
	[Service(
		Permission = "android.permission.BIND_REMOTEVIEWS",
		Exported = false)]
	public class InterneMailRemoteViewsService : UpdateBaseTextListeWidget_Service {
		protected override WidgetListViewProvider CreateWidgetListViewProvider(Context context, int appWidgetId) {
			return new InterneMailWidgetListViewProvider(context, appWidgetId);
		}
	}
}
