/*
 * Handles the intro screen's skip action by marking the intro as shown in the persisted app state.
 * It then broadcasts the updated state as an "AppState" message so that subscribers such as
 * MasterViewModel pick it up.
 */
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class IntroViewModel
    {
        private readonly IStore<AppState> _appStateStore;

        public DefaultValueDictionary<string, string> Localizations { get; }

        /// <summary>
        /// Expression-bodied, so each read of the property creates a new Command wrapping
        /// SkipIntro.
        /// </summary>
        public ICommand SkipIntroCommand => new Command(SkipIntro);

        public IntroViewModel()
        {
            _appStateStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>(true);
            Localizations = UnityConfig.Container.Resolve<DefaultValueDictionary<string, string>>();
        }

        protected void SkipIntro()
        {
            _appStateStore.Load(x =>
            {
                // A missing stored state is replaced by a fresh AppState, so the flag can still be
                // saved.
                var appState = x ?? new AppState();
                appState.HasIntroShown = true;
                _appStateStore.SaveChanges(appState);
                // The broadcast happens inside the load callback, after SaveChanges, so receivers
                // get the same instance that was just stored.
                MessagingCenter.Instance.Send(new AppStateMessage { State = appState }, "AppState");
            });
        }
    }
}
