/*
 * Builds the rows of the office call-list widget. It reports the call list's data-status entry,
 * and it grants display only when the user has main access to the call monitor. The rows come from
 * a freshly opened call-list document.
 */
using System.Collections.Generic;

using Android.Content;
using Widget = Android.Widget;

using MFXGlobal.Base;

using MFMobil.Base;
using MFMobil.Anrufmonitor.Base;
using MFMobil.Anrufmonitor.DocView;
using MFMobil.Anrufmonitor.XMLElement;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.Anruflisten {
	public class AnruflistenWidgetListViewProvider : WidgetListViewProvider {
		public AnruflistenWidgetListViewProvider(Context context, int appWidgetId)
			:
				base(context, appWidgetId) {
		}
		protected override CDatenstandInfo GetDatenstandInfo() {
			return CInfoUeberDatenstand.Current.m_PropAnrufeBuero;
		}
		protected override void AddWidgetListViewItemArray(List<WidgetListViewItem> Result) {
			CAnruflisteDoc AnruflisteDoc = new CAnruflisteDoc();
			// Blocks on the document's open task, because the rows must exist before this method
			// returns.
			AnruflisteDoc.OnOpenDocument().Wait();
			// If GetListWidgetText_JungAlt returns null, nothing is added and the widget list
			// stays empty.
			List<WidgetListViewItem> TextListe = GetListWidgetText_JungAlt<XmlElementAnrufItem>(AnruflisteDoc.m_Anrufe.GetList());
			if (TextListe != null) {
				Result.AddRange(TextListe);
			}
		}
		protected override bool HabeZugangsErlaubnis() {
			return WebServerBase.Zugriffsrechte.CZugangsrecht.Current.ZugangsInformation_Anrufmonitor.m_MainZugang;
		}
	}
}
