/*
 * Handles a tap on an appointments widget row. Without access rights it only shows an alert.
 * Otherwise it opens the appointments view, and BehandleTerminStart later moves that view to the
 * tapped item held in m_ItemRefData.
 */
using Xamarin.Forms;

using Android.Content;
using Android.OS;
using Widget = Android.Widget;

using MFXGlobal.Pages;

using MFMobil.Termine.DocView;
using PlattformSpecific.Android.Widgets;
using MFXGlobal.Base;

namespace MFMobil.Droid.Widgets.Termin {
	public class TerminWidgetStartApplicationWithData : CStartApplicationWithData_FromListViewWidget<TerminWidgetListViewProvider>, ITerminWidgetStartApplicationWithData {
		public override void BehandleStart(PageBaseWithProgress pg) {
			CTerminDoc Doc = new CTerminDoc(this);
			if (!Doc.HabeZugangsrecht()) {
				// The alert is posted to the main thread, and the method returns at once without
				// opening any view.
				Device.BeginInvokeOnMainThread(
					() => {
						pg.DisplayAlert(
							"Information",
							"Kein Zugang zu " + Doc.GetProjektTitle(),
							"OK"
						);
					}
				);
				return;
			}
			pg.StartNewPage(
				Doc.CreateView(),
				false
			);
		}
		public void BehandleTerminStart(CTerminView pg) {
			pg.GoTo(m_ItemRefData);
		}
	}
}
