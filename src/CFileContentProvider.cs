/*
 * Declares an exported Android content provider whose attribute authority and GetAuthority
 * override share one constant, so the two always match.
 */
using Android.Content;

namespace MFMobil.Droid
{
	[ContentProvider(new string[] { AUTHORITY }, Exported = true)]
	class CFileContentProvider : PlattformSpecific.Android.CFileContentProviderBase
	{
		public const string AUTHORITY = "de.belnera.MFMobil";
		public override string GetAuthority()
		{
			return AUTHORITY;
		}
	}
}
