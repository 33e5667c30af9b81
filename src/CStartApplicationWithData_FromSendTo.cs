/*
 * Turns an Android share (SEND or SEND_MULTIPLE) into a new internal mail. GehoertZu recognises
 * the action and copies the payload into pData. Plain text is taken directly, images are
 * re-encoded as JPEG and stored as Base64, and other streams are stored as Base64 file data with
 * their display names appended to the text. BehandleStart opens the mail document, and
 * BehandleInterneMailStart passes pData to the view's OnNeu.
 */
using Android.Content;
using Android.Net;
using MFMobil.InterneMail.Base;
using MFMobil.InterneMail.DocView;
using PlattformSpecific.Android;
using PlattformSpecific.Android.Base;
using PlattformSpecific.Android.Widgets;
using System;
using System.IO;
using Uri = Android.Net.Uri;

namespace MFMobil.Droid
{
	public class CStartApplicationWithData_FromSendTo : PlattformSpecific.Android.Widgets.CStartApplicationWithData_BaseAndroid, InterneMail.DocView.IInterneMailWidgetStartApplicationWithData
	{
		InterneMail.Base.CReceivedDataForNewInterneMail pData = new CReceivedDataForNewInterneMail();
		public override void BehandleStart(MFXGlobal.Pages.PageBaseWithProgress pg)
		{
			StarteSimpleOnlyDataDocument(pg, new InterneMail.DocView.CInterneMailDoc(this));
		}

		public override bool GehoertZu(Intent intent)
		{
			if( string.IsNullOrEmpty(intent.Action) == true )
				return false;

			if( GehoertZuActionSend(intent) == true )
				return true;
			if( GehoertZuActionSendMultiple(intent) == true )
				return true;

			return false;
		}
		/// <summary>
		/// Prefers the provider's _display_name column for content URIs. If that is unavailable or
		/// null, it takes the path after the last slash, so "/storage/x/report.pdf" gives
		/// "report.pdf".
		/// </summary>
		public string getFileName(Uri uri)
		{
			Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			string result = null;
			if( uri.Scheme.Equals("content") )
			{
				Android.Database.ICursor cursor = context.ContentResolver.Query(uri, null, null, null, null);
				try
				{
					if( cursor != null && cursor.MoveToFirst() )
					{
						result = cursor.GetString(cursor.GetColumnIndex("_display_name"));
					}
				}
				finally
				{
					// The cursor is closed in finally, so it is released even if reading the
					// column throws.
					cursor?.Close();
				}
			}
			if( result == null )
			{
				result = uri.Path;
				int cut = result.LastIndexOf('/');
				if( cut != -1 )
				{
					result = result.Substring(cut + 1);
				}
			}
			return result;
		}
		bool GehoertZuActionSend(Intent intent)
		{
			Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			if( string.IsNullOrEmpty(intent.Action) == true )
				return false;
			if( "android.intent.action.SEND".Equals(intent.Action) == false )
				return false;

			// Any failure while reading the payload replaces the text with an error note. The
			// intent is still claimed, so a mail still opens.
			try
			{
				// If Type is null, the StartsWith check below throws and the catch records the
				// error text.
				if( "text/plain".Equals(intent.Type) )
				{
					pData.m_Text = intent.GetStringExtra(Intent.ExtraText);
				}
				else if( intent.Type.StartsWith("image/") )
				{
					Uri imageUri = (Uri)intent.GetParcelableExtra(Intent.ExtraStream);
					AddImage(pData, imageUri);
				}
				else
				{
					Uri uri = (Uri)intent.GetParcelableExtra(Intent.ExtraStream);
					AddFileData(pData, uri);
				}
			}
			catch(Exception)
			{
				pData.m_Text = "empfangene Daten konnten nicht interpretiert werden.";
			}

			return true;
		}
		public bool GehoertZuActionSendMultiple(Intent intent)
		{
			if( string.IsNullOrEmpty(intent.Action) == true )
				return false;
			if( "android.intent.action.SEND_MULTIPLE".Equals(intent.Action) == false )
				return false;

			try
			{
				if( intent.Type.StartsWith("image/") )
				{
					// Each element is cast with as, so a non-Uri item becomes null and AddImage
					// skips it.
					foreach(var imageUri in intent.GetParcelableArrayListExtra(Intent.ExtraStream))
					{
						AddImage(pData, imageUri as Uri);
					}
				}
				else
				{
					foreach(var uri in intent.GetParcelableArrayListExtra(Intent.ExtraStream))
					{
						AddFileData(pData, uri as Uri);
					}
				}
			}
			catch(Exception)
			{
				pData.m_Text = "empfangene Daten konnten nicht interpretiert werden.";
			}

			return true;
		}

		/// <summary>
		/// Reads the whole stream into memory, stores it Base64-encoded under its display name, and
		/// appends that name to the mail text as a new line.
		/// </summary>
		private void AddFileData(CReceivedDataForNewInterneMail Data, Uri FileUri)
		{
			Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			if( FileUri == null )
				return;

			using Stream iStream = context.ContentResolver.OpenInputStream(FileUri);
			MemoryStream oStream = new MemoryStream();
			iStream.CopyTo(oStream);
			string DisplayName = getFileName(FileUri);

			pData.m_Text = MFXGlobal.Base.CCommon.Concat("\n", pData.m_Text, DisplayName);
			CReceivedFileData NewFile = new CReceivedFileData( System.Convert.ToBase64String(oStream.ToArray()), DisplayName);
			pData.m_Dateien.Add(NewFile);
		}
		private void AddImage(CReceivedDataForNewInterneMail Data, Uri imageUri)
		{
			Context context = CGlobalContextVerwaltung_Android.GetLastContext();
			if( imageUri == null )
				return;

			Android.Graphics.Bitmap bitmap = null;

			try {
				bitmap = Android.Provider.MediaStore.Images.Media.GetBitmap(context.ContentResolver, imageUri);

				using( MemoryStream stream = new MemoryStream() ) {
					// Every image is re-encoded as JPEG at quality 75, whatever its original
					// format.
					bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 75, stream);

					CReceivedGrafikData NewGrafik = new CReceivedGrafikData( System.Convert.ToBase64String(stream.ToArray()), "jpg");
					Data.m_Grafiken.Add(NewGrafik);
				}
			}
			catch(Exception) {
				// A load or compress failure appends a note with the URI to the text, and the
				// remaining images are still processed.
				Data.m_Text += string.Format("kann nicht als Bitmap geladen werden: \"{0}\"", imageUri.ToString() );
			}
		}
		public void BehandleInterneMailStart(InterneMail.DocView.CInterneMailView pg)
		{
			pg.OnNeu(null, null, pData, null);
		}
	}
}
