/*
 * Entry step of the view-step chain with no page of its own. Next routes to the first unfinished
 * stage among intro, init and login, or else to the application step, and Destroy has nothing to
 * release.
 */
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public class StartViewStep : IViewStep
	{
		public Page GetPage()
		{
			return null;
		}

		public IViewStep Next(AppState appState)
		{
			if (!appState.HasIntroShown)
			{
				return new IntroViewStep();
			}

			if (!appState.IsInitFinished())
			{
				return new InitViewStep();
			}

			if (!appState.IsLogInFinished())
			{
				return new LoginViewStep();
			}

			return new ApplicationViewStep(appState.Language);
		}

		public void Destroy()
		{
		}
	}
}
