/*
 * Android implementation of platform features: closing the app, refreshing home-screen widgets
 * after a data update, refreshing reminders, posting an internal-mail notification and launching
 * the separate call-list app. Every entry point takes its activity or context from the global
 * context registry. When none is registered yet, it does nothing or reports failure. UpdateWidgets
 * chooses a widget from the runtime type of the finished data update, so a new update type
 * refreshes no widget until it gets its own branch.
 */
using System;
using System.Threading.Tasks;

using MFMobil.SpecialFeatures;

using MFXGlobal.Base;
using MFXGlobal.Pages;

using PlattformSpecific.Android;
using PlattformSpecific.Android.Base;
using PlattformSpecific.Android.NotificationImpl;
using PlattformSpecific.Android.Widgets;

using Widget = Android.Widget;
using Content = Android.Content;
using App = Android.App;
using OS = Android.OS;

using MFMobil.Droid.Jobs;

using MFMobil.Anrufmonitor.DocView;
using MFMobil.Anrufmonitor.Datenaktualisierung;
using MFMobil.Droid.Widgets.Anruflisten;

using MFMobil.InterneMail.Datenaktualisierung;
using MFMobil.InterneMail.DocView;
using MFMobil.Droid.Widgets.InterneMail;


using MFMobil.Termine.Datenaktualisierung;
using MFMobil.Droid.Widgets.Termin;

using MFMobil.BstPlaner.DocView;
using MFMobil.BstPlaner.Datenaktualisierung;
using MFMobil.Droid.Widgets.BstPlaner;

namespace MFMobil.Droid.SpecialFeatures {
	public class CSpecialFeatures_Android : MFMobileBase.Android.CSpecialFeatures_MFMobileBase_Android, ISpecialFeatures {
		/// <summary>
		/// Finishes the last registered activity and all activities below it with the same
		/// affinity. Returns false when no activity has been registered.
		/// </summary>
		public bool CloseApp() {
			global::Android.App.Activity lastActivity = CGlobalContextVerwaltung_Android.GetLastActivity();
			if (lastActivity != null) {
				lastActivity.FinishAffinity();
				return true;
			}
			return false;
		}
		public override void UpdateWidgets(IDatenaktualisierungBase Datenaktualisierung) {
			Content.Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			if (context == null) {
				return;
			}
			// Type tests run in order, and each maps one kind of data update to the widget that
			// shows that data. For example, a finished call-list update refreshes every placed
			// call-list widget.
			if (Datenaktualisierung is CDatenaktualisierung_Anrufliste) {
				new AnruflistenWidget().UpdateAllWidgets(context);
			}
			else if (Datenaktualisierung is CDatenaktualisierung_IMailGetNew) {
				new InterneMailWidget().UpdateAllWidgets(context);
			}
			else if (Datenaktualisierung is CDatenaktualisierung_DateiContent_Termin) {
				new TerminWidget().UpdateAllWidgets(context);
			}
			else if (Datenaktualisierung is CDatenaktualisierung_DateiContent_BstPlaner) {
				new BstPlanerWidget().UpdateAllWidgets(context);
			}
			else {
				// Unmatched update types only write a debug trace, and no widget is touched.
				MFXGlobal.CObject.TraceDebug(string.Format("Kein Widget für {0}", Datenaktualisierung.GetType().Name));
			}
		}
		public async Task UpdateErinnerungen() {
			Content.Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			if (context == null) {
				return;
			}
			// Waits for the reminder service's immediate update. Without a context, the method
			// returns without doing anything.
			await AktualisierungErinnerungenService.UpdateNow(context);
		}
		public void DoNotifyIMail(string Title, string ContentText) {
			Content.Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			// The builder may come back null. The intent is still built, but nothing is posted in
			// that case.
			global::Android.App.Notification.Builder builder = NotificationHelper.CreateNotificationBuilderWithSoundVibrationAndLight(context);
			if (builder != null) {
				builder.SetSmallIcon(Resource.Drawable.MFEinsatzPlanung32x32);
				builder.SetContentTitle(Title);
				builder.SetContentText(ContentText);
				builder.SetAutoCancel(true);
			}
			Content.Intent intent = new Content.Intent(context, typeof(MainActivity));
			// The start data written into the intent tells MainActivity to show the internal mails
			// when the notification is tapped.
			CStartApplicationWithData_ShowIMail StartData = new CStartApplicationWithData_ShowIMail();
			StartData.SaveTo(intent);
			// Immutable keeps the intent from being changed later, and OneShot lets the pending
			// intent fire only once.
			global::Android.App.PendingIntent pendingIntent = PendingIntentHelper.CreatePendingIntent(
				context, 
				0, 
				intent, 
				global::Android.App.PendingIntentFlags.Immutable | global::Android.App.PendingIntentFlags.OneShot, 
				null
			);
			if (builder != null) {
				builder.SetContentIntent(pendingIntent);
				// Each notification takes the next ID, so a new mail notification does not replace
				// an earlier one still on screen.
				int notificationID = Component.GetNextNotificationID();
				NotificationHelper.Notify (context, builder, notificationID);
			}
		}
		public bool HasAnrufmonitorHandy() {
			return true;
		}
		private string CannotStartText {
			get {
				return "MF Anrufliste konnte nicht gestartet werden.\n";
			}
		}
		private string NichtInstalliertText {
			get {
				return "MF Anrufliste nicht installiert.";
			}
		}
		/// <summary>
		/// Starts the separate call-list app through its custom action, as a new task. Every
		/// failure path opens an explanatory page instead of throwing.
		/// </summary>
		public void ShowAnrufmonitorHandy(PageBaseWithProgress parent) {
			try
			{
				Content.Context context = CGlobalContextVerwaltung_Android.GetLastContext();
				if (context == null)
				{
					ShowPageAnruflisteHandyNotAvailable(parent, CannotStartText + "Kein Ausführungskontext gesetzt.");
					return;
				}
				// This intent is implicit, addressed by action name. If no installed app handles
				// it, StartActivity throws ActivityNotFoundException, which is reported as not
				// installed.
				Content.Intent LaunchIntent = new Content.Intent("de.belnera.MFAnrufliste.StarteMFAnrufliste");
				LaunchIntent.SetFlags(Content.ActivityFlags.NewTask);
				if (LaunchIntent == null)
				{
					ShowPageAnruflisteHandyNotAvailable(parent, NichtInstalliertText);
					return;
				}
				context.StartActivity(LaunchIntent);
			} catch (Content.ActivityNotFoundException) {
				ShowPageAnruflisteHandyNotAvailable(parent, NichtInstalliertText);
			} catch (Exception e) {
				ShowPageAnruflisteHandyNotAvailable(parent, CannotStartText + e.Message);
			}
		}
		/// <summary>
		/// Shared by every failure path of ShowAnrufmonitorHandy, so the user always lands on the
		/// same page, which carries the specific reason text.
		/// </summary>
		private void ShowPageAnruflisteHandyNotAvailable(PageBaseWithProgress parent, string CanNotStartText) {
			parent.StartNewPage(
				new PageAnruflisteHandyNotAvailable(CanNotStartText),
				true
			);
		}
	}
}
