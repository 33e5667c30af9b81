// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Forms, Xamarin.Forms.Platform.Android) and ZXing's
// Android platform: no renderer; the main thread is the calling thread, the shown pages get Appearing, alerts are
// recorded and answered with their cancel button, opened links are recorded.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			if( IsInitialized )
				return;
			Device.PlatformServices = new PlatformServices();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			IsInitialized = true;
		}

		class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
		}

		class NoTicker : Ticker
		{
			protected override void EnableTimer() { }
			protected override void DisableTimer() { }
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired { get { return false; } }
			public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }
			public string RuntimePlatform { get { return Device.Android; } }
			public void BeginInvokeOnMainThread(Action action) { action(); }
			public Ticker CreateTicker() { return new NoTicker(); }
			public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
			public string GetHash(string input) { return input.GetHashCode().ToString("x"); }
			/// <summary>
			/// Returns GetHash's value rather than an MD5 digest, unlike Xamarin.Forms.
			/// </summary>
			public string GetMD5Hash(string input) { return GetHash(input); }
			/// <summary>
			/// Every named size gives 14 here, while Xamarin.Forms answers per size.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) { return 14; }
			public Color GetNamedColor(string name) { return Color.Default; }
			public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) { throw new NotSupportedException("no network on the device"); }
			public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException("no isolated storage on the device"); }
			public void OpenUriAction(Uri uri) { Platform.Android.FormsAppCompatActivity.m_OpenedLinks.Add(uri.ToString()); }
			/// <summary>
			/// The callback runs once, at once and on the calling thread, whatever the interval or
			/// its result. In Xamarin.Forms it runs after each interval and repeats while it
			/// returns true.
			/// </summary>
			public void StartTimer(TimeSpan interval, Func<bool> callback) { callback(); }
			public void QuitApplication() { }
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(); }
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }
		public static readonly List<string> m_Alerts = new List<string>();
		public static readonly List<string> m_OpenedLinks = new List<string>();
		static bool m_AlertsHooked;

		/// <summary>Shows the main page (a NavigationPage's pushed pages too) and sends start.</summary>
		protected void LoadApplication(Application application)
		{
			if( !m_AlertsHooked )
			{
				m_AlertsHooked = true;
				MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsAppCompatActivity), Page.AlertSignalName, (page, a) =>
				{
					m_Alerts.Add(a.Title + ": " + a.Message);
					a.SetResult(false);
				});
			}
			Page main = application.MainPage;
			if( main is NavigationPage nav )
			{
				nav.Pushed += (s, e) => Show(nav.CurrentPage);
				nav.Popped += (s, e) => Show(nav.CurrentPage);
				nav.IsPlatformEnabled = true;
				Show(nav.CurrentPage);
			}
			else
				Show(main);
			application.SendStart();
		}

		static Page m_Shown;

		static void Show(Page page)
		{
			m_Shown?.SendDisappearing();
			m_Shown = page;
			page.IsPlatformEnabled = true;
			page.SendAppearing();
		}
	}
}

namespace ZXing.Net.Mobile.Forms.Android
{
	public static class Platform
	{
		public static void Init() { }
	}
}
