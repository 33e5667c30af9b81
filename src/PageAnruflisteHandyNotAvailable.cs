/*
 * Information page shown instead of the phone's call list. It explains why the list cannot be
 * opened and that call-log access is not granted. It then offers a download link for the separate
 * call-list app, followed by install hints.
 */
using MFXGlobal.DocView;
using System.Collections.Generic;

namespace MFMobil.Droid
{
	public class PageAnruflisteHandyNotAvailable : CContentView
	{
		string m_CanNotStartText;

		public PageAnruflisteHandyNotAvailable(string _CanNotStartText)
		{
			m_CanNotStartText = _CanNotStartText;
		}

		/// <summary>
		/// Items appear in the order they are added: the caller's reason with an empty title, the
		/// access note, the link, then two install tips.
		/// </summary>
		protected override void GetFrameContentList(List<CFrameContent> content)
		{
			content.Add(new CFrameContent_SimpleText(this, "", m_CanNotStartText));
			content.Add(new CFrameContent_SimpleText(this, "Hinweis", "Aufgrund von Regularien seitens Google wird uns kein Zugriff auf die Anrufliste des Handys gestattet.\nDeshalb müssen Sie von unserer Homepage die App MF Anrufliste manuell herunterladen und installieren." ));
			content.Add(new CFrameContent_ActionList(this, new[]
				{
					new CFrameContent_ActionListItem_Internet("", "https://downloads.example/download/freeware/MFAnrufliste.apk"),
				}, "Downloadlink", null));
			content.Add(new CFrameContent_SimpleText(this, "Hinweis", "Denken Sie daran: Sie müssen das Installieren von Applikationen aus externen Quellen dafür einschalten."));
			content.Add(new CFrameContent_SimpleText(this, "Hinweis", "I.d.R. können Sie die APK nicht direkt über die Download-Liste des Browser öffnen sondern müssen dazu den Datei-Explorer bemühen."));
		}
	}
}
