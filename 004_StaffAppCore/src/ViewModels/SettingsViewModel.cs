/*
 * Shows the top settings menu with three localized entries and acts on the chosen one. Selecting
 * an entry compares its text with the localized strings to push the language or layout page, or to
 * ask for confirmation and then reset all stores. The selection is then set back to null so the
 * same entry can be chosen again.
 */
using System;
using System.Threading.Tasks;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class SettingsViewModel : BasicViewModel
    {
        /// <summary>
        /// Display texts of the menu, built from the key fields at the end of the class.
        /// </summary>
        private string[] _settingsMenuOptions;
        private string _selectedSetting;

        protected override Task OnInitializing()
        {
            Page.Title = Localizations["Settings_Title"];
            // The key fields are initialized before OnInitializing runs, so they are set here.
            SettingsMenuOptions = new string[]
            {
                Localizations[languageSettingKey],
                Localizations[layoutSettingKey],
                Localizations[resetUserDataKey],
            };

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false when there is no page; an empty or null cancel text falls back to the
        /// localized "Cancel_Text".
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            if (Page == null) return false;

            return await Page.DisplayAlert(title, message, accept,
                string.IsNullOrEmpty(cancel) ? Localizations["Cancel_Text"] : cancel);
        }

        public string[] SettingsMenuOptions
        {
            get => _settingsMenuOptions;
            set
            {
                if (Equals(_settingsMenuOptions, value))
                    return;
                _settingsMenuOptions = value;
                OnPropertyChanged(nameof(SettingsMenuOptions));
            }
        }

        public string SelectedSetting
        {
            get => _selectedSetting;
            set
            {
                // Ordinal comparison means choosing the same entry twice in a row does nothing,
                // hence the reset to null at the end of the handler.
                if (string.Equals(_selectedSetting, value, StringComparison.Ordinal))
                    return;
                _selectedSetting = value;
                // The handler runs before PropertyChanged is raised and, being async void, runs
                // only until its first await.
                OnSelectedSettingChanged();
                OnPropertyChanged(nameof(SelectedSetting));
            }
        }

        protected async void OnSelectedSettingChanged()
        {
            // Reached when the handler sets the value back to null itself, which stops the
            // recursion.
            if (SelectedSetting == null)
            {
                return;
            }
            // Matching is by the displayed text, so the branches depend on the three localized
            // strings being different.
            if (SelectedSetting == Localizations[languageSettingKey])
            {
                await Page.Navigation.PushAsync(ViewFactory.CreateView<SettingsLanguage>(new SettingsLanguageViewModel()));
            }
            else if (SelectedSetting == Localizations[layoutSettingKey])
            {
                await Page.Navigation.PushAsync(ViewFactory.CreateView<SettingsLayout>(new SettingsLayoutViewModel()));
            }
            else if (SelectedSetting == Localizations[resetUserDataKey])
            {
                // All stores are reset only when the user accepts the dialog.
                if (await DisplayAlert(Localizations["HandleResetUserData_Text"], Localizations["HandleFeedbackQuestions_Description"], Localizations["Yes_Text"], Localizations["No_Text"]))
                {
                    await UnityConfig.Container.Resolve<IStorageFactory>().ResetAllStores();
                }
            }
            // Clearing the selection lets the same entry be chosen again.
            SelectedSetting = null;
        }

        /// <summary>
        /// Localization keys shared by the menu texts and the comparisons in the handler.
        /// </summary>
        private string languageSettingKey = "Settings_LanguageSettings_Text";
        private string layoutSettingKey = "Settings_LayoutSettings_Text";
        private string resetUserDataKey = "Settings_resetUserData_Text";
    }
}
