/*
 * Final step of the view-step chain. It builds the Master page around a new MasterViewModel and,
 * on each AppState change, decides whether to stay or hand over. It keeps the language it was
 * built for, so a changed AppState.Language yields a fresh step and a rebuilt page.
 */
using System.Diagnostics.CodeAnalysis;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels;
using StaffApp.Core.Views;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public class ApplicationViewStep : IViewStep
	{
		[SuppressMessage("Style", "IDE0044:Schreibschutz hinzufügen", Justification = "<Ausstehend>")]
		private object _viewModel;
		private int _language;

		public ApplicationViewStep(int language)
		{
			this._language = language;
		}

		public Page GetPage()
		{
			this._viewModel = new MasterViewModel();
			return ViewFactory.CreateView<Master>(this._viewModel);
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

			if (appState.Language != this._language)
			{
				return new ApplicationViewStep(appState.Language);
			}

			// Null keeps this step: all earlier stages are done and the language still matches.
			return null;

		}

		public void Destroy()
		{
			(this._viewModel as IHasDestroy)?.Destroy();
		}
	}
}
