/*
 * Handles a tap on a call-list widget row once the app has started. BehandleStart opens the
 * call-list document, which receives this object. BehandleAnruflistenStart then moves the
 * call-list view to the tapped item stored in m_ItemRefData.
 */
using Xamarin.Forms;

using Android.Content;
using Android.OS;
using Widget = Android.Widget;

using MFXGlobal.Pages;

using MFMobil.Anrufmonitor.DocView;
using PlattformSpecific.Android.Widgets;
using MFXGlobal.Base;

namespace MFMobil.Droid.Widgets.Anruflisten {
	public class AnruflistenWidgetStartApplicationWithData : CStartApplicationWithData_FromListViewWidget<AnruflistenWidgetListViewProvider>, IAnruflistenWidgetStartApplicationWithData {
		public override void BehandleStart(PageBaseWithProgress pg) {
			StarteSimpleOnlyDataDocument(
				pg,
				new CAnruflisteDoc(this)
			);
		}
		public void BehandleAnruflistenStart(CAnruflisteView pg) {
			pg.GoTo(m_ItemRefData);
		}
	}
}
