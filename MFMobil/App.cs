using MFXGlobal.Base;
using Xamarin.Forms;

namespace MFMobil
{
	/// <summary>The app: a start page of module buttons; start data from the platform are handled once it starts.</summary>
	public class App : Application
	{
		readonly CStartApplicationWithData m_StartData;
		readonly Base.PageStart m_StartPage = new Base.PageStart();

		public App(CStartApplicationWithData StartData)
		{
			m_StartData = StartData;
			MainPage = new NavigationPage(m_StartPage);
		}

		protected override void OnStart()
		{
			m_StartData?.BehandleStart(m_StartPage);
		}
	}
}
