/*
 * Handles a tap on an internal-mail widget row once the app has started. BehandleStart opens the
 * mail document, which receives this object. BehandleInterneMailStart then moves the mail view to
 * the tapped item stored in m_ItemRefData.
 */
using Xamarin.Forms;

using Android.Content;
using Android.OS;
using Widget = Android.Widget;

using MFXGlobal.Pages;

using MFMobil.InterneMail.DocView;
using PlattformSpecific.Android.Widgets;
using MFXGlobal.Base;

namespace MFMobil.Droid.Widgets.InterneMail {
	public class InterneMailWidgetStartApplicationWithData : CStartApplicationWithData_FromListViewWidget<InterneMailWidgetListViewProvider>, IInterneMailWidgetStartApplicationWithData {
		public override void BehandleStart(PageBaseWithProgress pg) {
			StarteSimpleOnlyDataDocument(
				pg,
				new CInterneMailDoc(this)
			);
		}
		public void BehandleInterneMailStart(CInterneMailView pg) {
			pg.GoTo(m_ItemRefData);
		}
	}
}
