/*
 * Home-screen widget receiver for internal mails. It is registered for widget update broadcasts
 * and described by its XML metadata. Refreshing is handed to the internal-mail update job service
 * that it returns.
 */
using Android.App;
using Android.Content;
using Android.Appwidget;

using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.InterneMail {
	[BroadcastReceiver(
		Label = "MF iMails",
		Exported = true,
		Enabled = true
	)]
	[IntentFilter(new string[] {
		"android.appwidget.action.APPWIDGET_UPDATE"
	})]
	[MetaData(
		"android.appwidget.provider",
		Resource = "@xml/xam_interne_mail_listen_widget_info"
	)]
	public class InterneMailWidget : BaseListViewWidgetProvider {
		protected override WidgetUpdateJobService GetWidgetUpdateJobService() {
			return new InterneMailWidgetUpdateJobService();
		}
	}
}
