/*
 * Init stage of the view-step chain: it shows the Init page with a new InitViewModel, stored so
 * Destroy can pass it on if it implements IHasDestroy. Next checks intro, init and login in that
 * order, and returns null while init is unfinished so this page stays.
 */
using System.Diagnostics.CodeAnalysis;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels;
using StaffApp.Core.Views;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public class InitViewStep : IViewStep
	{
		[SuppressMessage("Style", "IDE0044:Schreibschutz hinzufügen", Justification = "<Ausstehend>")]
		private object _viewModel;

		public Page GetPage()
		{
			this._viewModel = new InitViewModel();
			return ViewFactory.CreateView<Init>(this._viewModel);
		}

		public IViewStep Next(AppState appState)
		{
			if (!appState.HasIntroShown)
			{
				return new IntroViewStep();
			}

			if (!appState.IsInitFinished())
			{
				return null;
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
