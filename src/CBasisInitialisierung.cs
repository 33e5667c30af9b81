/*
 * Performs one-time Android platform setup. The first caller registers Xamarin, the file content
 * provider with its notification icon, special features and sound recording, and later calls skip
 * all of it. The activity overload first registers the activity with the global context manager,
 * so the shared setup can read it as the last context, and then starts barcode scanning.
 */
using Android.OS;
using PlattformSpecific.Android.Base;
using System.Threading;

namespace MFMobil.Droid
{
	public class CBasisInitialisierung
	{
		static int m_Initialisiert; // INT needed for thread-safe 'Interlocked.Exchange'

		public static void InitialisierePlattform(Bundle bundle = null)
		{
			// Exchange stores 1 and returns the old value. Only the first caller, on any thread,
			// sees 0 and runs the setup.
			if( Interlocked.Exchange(ref m_Initialisiert, 1) == 0 )
			{
				CBasisInitialisierung_Xamarin.InitialisiereXamarin( PlattformSpecific.Android.CGlobalContextVerwaltung_Android.GetLastContext(), bundle );

				PlattformSpecific.Android.Component.Initialize(new CFileContentProvider(), new PlattformSpecific.Android.NotificationImpl.PlatformOptions()
				{
					SmallIconDrawable = Resource.Drawable.MFEinsatzPlanung32x32,
				});
				MFMobil.SpecialFeatures.CSpecialFeatures.Init(new SpecialFeatures.CSpecialFeatures_Android());

				MFXGlobal.SoundRecording.CSoundRecording.Init(new PlattformSpecific.Android.SoundRecording.CSoundRecording_Android());
			}
		}

		public static void InitialisierePlattform(PlattformSpecific.Android.AndroidMainActivity activity, Bundle bundle)
		{
			// This must come before the shared setup, which reads GetLastContext.
			PlattformSpecific.Android.CGlobalContextVerwaltung_Android.AddActivity(activity);

			InitialisierePlattform(bundle);

			ZXing.Net.Mobile.Forms.Android.Platform.Init();
		}
	}
}
