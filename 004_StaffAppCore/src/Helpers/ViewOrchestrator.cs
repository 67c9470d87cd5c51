/*
 * Moves through a chain of view steps. Each AppState is offered to the current step, whether it is
 * passed to Next directly or arrives as an AppStateMessage on the AppState channel. The step
 * returns the next step, or null to stay where it is. On a change, the new step builds its page,
 * that page becomes MainPage on the UI thread, and the previous step is destroyed.
 */
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public class ViewOrchestrator : IViewOrchestrator
	{
		private readonly App _application;
		private IViewStep _currentState = new StartViewStep();

		public ViewOrchestrator(App application)
		{
			this._application = application;
			MessagingCenter.Subscribe<AppStateMessage>(this, "AppState", this.UpdateState);
		}

		private void UpdateState(AppStateMessage message)
		{
			Log.Verbose("Orchestrator: AppStateMessage: {State:j}", message.State);
			this.Next(message.State);
		}

		public void Next(AppState appState)
		{
			Log.Verbose("Orchestrator: CurrentState: {_currentState} AppState: {appState}", this._currentState?.GetType().Name, appState);
			var newState = this._currentState?.Next(appState);
			Log.Verbose("Orchestrator: next state {newState}", newState);
			if (newState == null)
				return;
			var oldState = this._currentState;
			this._currentState = newState;
			Log.Verbose("Orchestrator: retrieving the page for this state");
			Page nextPage = null;
			try
			{
				nextPage = this._currentState.GetPage();
			}
			catch (System.Exception ex)
			{
				Log.Error(ex, "Error constructing view for {_currentState}", this._currentState?.GetType().Name);
				return;
			}

			Log.Verbose("Orchestrator: next page {nextPage}", nextPage);
			if (nextPage != null)
			{
				// MainPage is set through BeginInvokeOnMainThread because the AppState message can
				// be sent from any thread.
				Device.BeginInvokeOnMainThread(() => this._application.MainPage = nextPage);
			}

			// The old step is destroyed only after the new page has been built and scheduled.
			oldState?.Destroy();
		}
	}
}
