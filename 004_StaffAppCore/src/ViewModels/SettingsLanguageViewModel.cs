/*
 * Lets the user pick the UI language from English, Dutch and German. OnInitializing selects the
 * language stored in AppState, falling back to the first entry. Every later change clears the
 * stored login state and token, flags localizations for refresh, stores the new language and
 * culture, and broadcasts the updated AppState on the "AppState" channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Messaging;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class SettingsLanguageViewModel : BasicViewModel
    {
        private readonly IStore<AppState> _appStateStore;
        private LanguageModel _selectedLanguage;

        public List<LanguageModel> Languages { get; }

        public LanguageModel SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                if (Equals(_selectedLanguage, value))
                    return;

                // The previous value is passed to the change handler so it can tell the initial
                // load (null) from a user change.
                var previous = SelectedLanguage;
                _selectedLanguage = value;
                OnSelectedLanguageChanged(previous, SelectedLanguage);
                OnPropertyChanged(nameof(SelectedLanguage));
            }
        }

        public SettingsLanguageViewModel()
        {
            _appStateStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>(true);
            Languages = new List<LanguageModel>
                {
                    new LanguageModel(LanguageEnum.English),
                    new LanguageModel(LanguageEnum.Dutch),
                    new LanguageModel(LanguageEnum.German)
                };
        }

        protected override async Task OnInitializing()
        {
            // Runs before the store is loaded, so the title is in the current language.
            Page.Title = Localizations["Settings_LanguageSetting_Title"];
            // Load Settings
            AppState appState = await _appStateStore.Load();
            var languageCode = appState.Language;
            // If the stored code matches no entry, the first entry (English) is selected.
            SelectedLanguage = Languages.FirstOrDefault(x => x.LanguageCode == languageCode) ?? Languages.First();
            // Highlights the loaded selection.
            SelectedLanguage.SelectedColor = Color.FromHex("e3e3e3");
        }

        protected async void OnSelectedLanguageChanged(object before, object after)
        {
            // The assignment in OnInitializing has a null previous value and therefore leaves the
            // stored state untouched.
            if (before == null)
            {
                return;
            }

            var languageModel = (LanguageModel)after;

            // All edits, the save and the message are made inside the Load callback, on the loaded
            // state object.
            _appStateStore.Load(appState =>
            {
                // The login state is reset to no token, no initial data and no profile picture.
                appState.LastKnownLoginState.AuthenticationToken = "";
                appState.LastKnownLoginState.HasInitialConfig = false;
                appState.LastKnownLoginState.HasInitialGlobalConfig = false;
                appState.LastKnownLoginState.HasInitialFeedbackItems = false;
                appState.LastKnownLoginState.HasProfilePicture = false;
                appState.LastKnownLoginState.Token = new TokenInfo();
                appState.LastKnownLoginState.MustRefreshLocalizations = true;
                appState.Language = languageModel.LanguageCode;
                appState.CultureName = languageModel.CultureName;
                _appStateStore.SaveChangesAsync(appState);
                // Subscribers receive the same AppState instance that was passed to
                // SaveChangesAsync.
                MessagingCenter.Send(new AppStateMessage { State = appState }, "AppState");

            });
        }
    }
}
