/*
 * Holds the platform's ISpecialFeatures implementation, set by Init, and forwards reminder updates
 * to it. Current is null until Init runs, so an earlier UpdateErinnerungen call throws
 * NullReferenceException.
 */
using System.Threading.Tasks;
using MFXGlobal.Pages;

namespace MFMobil.SpecialFeatures
{
	/// <summary>What only the platform can do.</summary>
	public interface ISpecialFeatures
	{
		bool CloseApp();
		Task UpdateErinnerungen();
		void DoNotifyIMail(string Title, string ContentText);
		bool HasAnrufmonitorHandy();
		void ShowAnrufmonitorHandy(PageBaseWithProgress parent);
	}

	public static class CSpecialFeatures
	{
		public static ISpecialFeatures Current { get; private set; }

		public static void Init(ISpecialFeatures Impl)
		{
			Current = Impl;
		}

		public static Task UpdateErinnerungen()
		{
			return Current.UpdateErinnerungen();
		}
	}
}
