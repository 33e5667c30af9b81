/*
 * Builds the rows of the appointments widget from the widget data of the appointment helper. It
 * reports the appointment data-status entry, and it grants display only when the user has main
 * access to appointments.
 */
using System.Collections.Generic;

using Android.Content;
using Widget = Android.Widget;

using MFXGlobal.Base;

using MFMobil.Base;
using PlattformSpecific.Android.Widgets;
using MFMobil.Termine.Base;

namespace MFMobil.Droid.Widgets.Termin {
	public class TerminWidgetListViewProvider : WidgetListViewProvider {
		public TerminWidgetListViewProvider(Context context, int appWidgetId)
			:
				base(context, appWidgetId) {
		}
		protected override CDatenstandInfo GetDatenstandInfo() {
			return CInfoUeberDatenstand.Current.m_PropTermin;
		}
		protected override void AddWidgetListViewItemArray(List<WidgetListViewItem> Result) {
			// Registers the calendar access here as well, so the lookup does not depend on
			// TerminWidget.OnUpdate having run first.
			MFMobil.CalendarFromOS.CCalendarFromOSAccess.InitialisierePlattformBeiBedarf(new CalendarFromOS.CCalendarFrom_Google_Access());
			// Covers entries from now to the end of the next-month range. Each entry becomes
			// exactly one row, with no line splitting.
			foreach (CWidgetData obj in CTerminWidgetHelper.GetData(T_Datum.Now, CZeitbereich.NaechsterMonat().m_Bis)) {
				Result.Add(new WidgetListViewItem(obj));
			}
		}
		protected override bool HabeZugangsErlaubnis() {
			return WebServerBase.Zugriffsrechte.CZugangsrecht.Current.ZugangsInformation_Termine.m_MainZugang;
		}
	}
}
