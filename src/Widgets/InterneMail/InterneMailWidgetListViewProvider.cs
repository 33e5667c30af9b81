/*
 * Builds the rows of the internal-mail widget from a freshly opened mail document. It reports the
 * internal mail's data-status entry, and it grants display only when the user has main access to
 * internal mail.
 */
using System.Collections.Generic;

using Android.Content;
using Widget = Android.Widget;

using MFXGlobal.Base;

using MFMobil.Base;
using MFMobil.InterneMail.DocView;
using MFMobil.InterneMail.XMLElement;
using static MFMobil.Base.CInfoUeberDatenstand;
using PlattformSpecific.Android.Widgets;

namespace MFMobil.Droid.Widgets.InterneMail {
	public class InterneMailWidgetListViewProvider : WidgetListViewProvider {
		public InterneMailWidgetListViewProvider(Context context, int appWidgetId)
			:
				base(context, appWidgetId) {
		}
		protected override CDatenstandInfo GetDatenstandInfo() {
			return CInfoUeberDatenstand.Current.m_PropInterneMail;
		}
		protected override void AddWidgetListViewItemArray(List<WidgetListViewItem> Result) {
			CInterneMailDoc InterneMailDoc = new CInterneMailDoc();
			// Blocks on the document's open task, because the rows must exist before this method
			// returns.
			InterneMailDoc.OnOpenDocument().Wait();
			// If GetListWidgetText_JungAlt returns null, nothing is added and the widget list
			// stays empty.
			List<WidgetListViewItem> TextListe = GetListWidgetText_JungAlt<XmlElementInterneMailItem>(InterneMailDoc.m_InterneMails.GetList());
			if (TextListe != null) {
				Result.AddRange(TextListe);
			}
		}
		protected override bool HabeZugangsErlaubnis() {
			return WebServerBase.Zugriffsrechte.CZugangsrecht.Current.ZugangsInformation_InterneMail.m_MainZugang;
		}
	}
}
