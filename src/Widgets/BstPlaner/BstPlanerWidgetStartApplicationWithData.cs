/*
 * Handles a tap on a site-planner widget row. Without access rights it only shows an alert.
 * Otherwise it opens the planner view, and BehandleBstPlanerStart later moves that view to the
 * tapped item held in m_ItemRefData.
 */
using Xamarin.Forms;

using Android.Content;
using Android.OS;
using Widget = Android.Widget;

using MFXGlobal.Pages;

using MFMobil.BstPlaner.DocView;
using PlattformSpecific.Android.Widgets;
using MFXGlobal.Base;

namespace MFMobil.Droid.Widgets.BstPlaner {
	public class BstPlanerWidgetStartApplicationWithData : CStartApplicationWithData_FromListViewWidget<BstPlanerWidgetListViewProvider>, IBstPlanerWidgetStartApplicationWithData {
		public override void BehandleStart(PageBaseWithProgress pg) {
			CBstPlanerDoc Doc = new CBstPlanerDoc(this);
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
		public void BehandleBstPlanerStart(CBstPlanerView pg) {
			pg.GoTo(m_ItemRefData);
		}
	}
}
