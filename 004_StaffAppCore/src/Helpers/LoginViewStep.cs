/*
 * Login stage of the view-step chain: it shows the Login page over a new LoginViewModel, released
 * by Destroy when it implements IHasDestroy. Next sends the user back to intro or init if those
 * are undone, returns null while login is unfinished, and otherwise opens the application step
 * with AppState.Language.
 */
using System.Diagnostics.CodeAnalysis;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels;
using StaffApp.Core.Views;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public class LoginViewStep : IViewStep
	{
		[SuppressMessage("Style", "IDE0044:Schreibschutz hinzufügen", Justification = "<Ausstehend>")]
		private object _viewModel;

		public Page GetPage()
		{
			this._viewModel = new LoginViewModel();
			return ViewFactory.CreateView<Login>(this._viewModel);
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
				return null;
			}

			return new ApplicationViewStep(appState.Language);
		}

		public void Destroy()
		{
			(this._viewModel as IHasDestroy)?.Destroy();
		}
	}
}
