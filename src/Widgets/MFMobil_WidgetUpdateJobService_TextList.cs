/*
 * Shared base for the text-list widget jobs, so that a tap on any of these widgets opens
 * MainActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets {
	public abstract class MFMobil_WidgetUpdateJobService_TextList : WidgetUpdateJobService_TextList {
		protected override Type GetOnClickActivity() {
			return typeof(MainActivity);
		}
	}
}
