/*
 * Defines two start handlers. The first recognises an intent carrying the marker written by SaveTo
 * and opens internal mail without any further action on the view. The second opens the customer
 * module with a search for the phone number its base read from the intent, prefixed with "tel:".
 */
using PlattformSpecific.Android.Base;
using PlattformSpecific.Android.Widgets;
using Android.Content;
using Android.Net;
using MFMobil.InterneMail.Base;
using System;
using MFXGlobal.Base;
using PlattformSpecific.Android.IPC;

namespace MFMobil.Droid
{
	public class CStartApplicationWithData_ShowIMail : PlattformSpecific.Android.Widgets.CStartApplicationWithData_BaseAndroid, InterneMail.DocView.IInterneMailWidgetStartApplicationWithData
	{
		private const string MainFlag = "MFShowIMail";
		const string EXTRA_SHOWIMAIL_MAINFLAG = "SHOWIMAIL_MAINFLAG";

		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			StarteSimpleOnlyDataDocument(pg, new InterneMail.DocView.CInterneMailDoc(this));
		}

		public void BehandleInterneMailStart(InterneMail.DocView.CInterneMailView pg)
		{
		}
		public override bool GehoertZu(Intent intent)
		{
			// A missing extra returns false here rather than throwing.
			if( MainFlag.Equals(intent.GetStringExtra(EXTRA_SHOWIMAIL_MAINFLAG)) == false )
				return false;

			return true;
		}
		public void SaveTo(Intent intent)
		{
			intent.PutExtra(EXTRA_SHOWIMAIL_MAINFLAG, MainFlag);
		}
	}

	public class CStartApplicationWithData_StarteKundeMitTelNr : PlattformSpecific.Android.IPC.CStartApplicationWithData_StarteKundeMitTelNrBase
	{
		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			var BI = new MFMobil.Base.CMobilStartButtonInfo_Kunden_MitSuche("tel:" + m_TelNr);
			BI.OpenDocument(pg);
		}
	}
}
