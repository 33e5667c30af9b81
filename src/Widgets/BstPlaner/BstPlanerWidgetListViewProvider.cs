/*
 * Builds the rows of the site-planner widget from the planner's widget data. It reports the
 * planner's data-status entry, and it grants display only when the user has main access to the
 * planner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Widget = Android.Widget;

using MFMobil.Base;
using PlattformSpecific.Android.Widgets;
using MFMobil.BstPlaner.Base;
using MFXGlobal.Base;

namespace MFMobil.Droid.Widgets.BstPlaner {
	public class BstPlanerWidgetListViewProvider : WidgetListViewProvider {
		public BstPlanerWidgetListViewProvider(Context context, int appWidgetId)
			:
				base(context, appWidgetId) {
		}
		protected override CDatenstandInfo GetDatenstandInfo() {
			return CInfoUeberDatenstand.Current.m_PropBstPlaner;
		}
		protected override void AddWidgetListViewItemArray(List<WidgetListViewItem> Result) {
			// Covers entries from now to the end of the next-month range. An entry whose text
			// contains line breaks becomes one row per line, and each row keeps the same
			// reference, bold flag and icon. For example, the text "A\nB" gives two rows that both
			// open the same item.
			foreach (CWidgetData obj in CBstPlanerWidgetHelper.GetData(T_Datum.Now, CZeitbereich.NaechsterMonat().m_Bis)) {
				if (obj.Textzeile.Contains('\n')) {
					foreach (string Line in obj.Textzeile.Split('\n')) {
						Result.Add(new WidgetListViewItem(new CWidgetData(Line, obj.ItemRefData, obj.bBold, obj.m_IconID)));
					}
				}
				else {
					Result.Add(new WidgetListViewItem(obj));
				}
			}
		}
		protected override bool HabeZugangsErlaubnis() {
			return WebServerBase.Zugriffsrechte.CZugangsrecht.Current.ZugangsInformation_BstPlaner.m_MainZugang;
		}
	}
}
