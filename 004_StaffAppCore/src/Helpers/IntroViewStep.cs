/*
 * Intro stage of the view-step chain: it shows the Intro page backed by a new IntroViewModel,
 * which Destroy releases when it implements IHasDestroy. Next keeps this step (null) until
 * AppState.HasIntroShown is set, then jumps to the first unfinished stage among init, login and
 * the main application.
 */
using System.Diagnostics.CodeAnalysis;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels;
using StaffApp.Core.Views;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public class IntroViewStep : IViewStep
	{
		[SuppressMessage("Style", "IDE0044:Schreibschutz hinzufügen", Justification = "<Ausstehend>")]
		private object _viewModel;

		public Page GetPage()
		{
			this._viewModel = new IntroViewModel();
			return ViewFactory.CreateView<Intro>(this._viewModel);
		}

		public IViewStep Next(AppState appState)
		{
			if (!appState.HasIntroShown)
			{
				return null;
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
			(this._viewModel as IHasDestroy)?.Destroy();
		}
	}
}
