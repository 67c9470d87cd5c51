/*
 * Lets the user choose between a one-column and a two-column layout, with labels taken from the
 * localizations. OnInitializing selects the layout stored in AppState, falling back to one column.
 * Each later change removes the highlight from the old entry, saves the new layout, broadcasts the
 * updated AppState on the "AppState" channel, then highlights the new entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StaffApp.Core.Messaging;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class SettingsLayoutViewModel : BasicViewModel
    {
        private readonly IStore<AppState> _appStateStore;
        private LayoutModel _selectedLayout;

        public List<LayoutModel> Layouts { get; }

        public LayoutModel SelectedLayout
        {
            get => _selectedLayout;
            set
            {
                if (Equals(_selectedLayout, value))
                    return;

                // The previous value lets the handler tell the initial load (null) from a user
                // change and clear its highlight.
                var previous = SelectedLayout;
                _selectedLayout = value;
                OnSelectedLayoutChanged(previous, SelectedLayout);
                OnPropertyChanged(nameof(SelectedLayout));
            }
        }

        public SettingsLayoutViewModel()
        {
            _appStateStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>(true);
            Layouts = new List<LayoutModel>
                {
                    new LayoutModel(LayoutEnum.OneColumn, Localizations["Settings_LayoutSetting_OneColumn"]),
                    new LayoutModel(LayoutEnum.TwoColumn, Localizations["Settings_LayoutSetting_TwoColumn"])
                };
        }

        protected override async Task OnInitializing()
        {
            Page.Title = Localizations["Settings_LayoutSettings_Text"];
            // Load Settings
            AppState appState = await _appStateStore.Load();
            var layout = appState.Layout;
            // A stored layout that matches no entry falls back to the first, one-column entry.
            SelectedLayout = Layouts.FirstOrDefault(x => x.Layout == layout) ?? Layouts.First();
            SelectedLayout.SelectedColor = Color.FromHex("e3e3e3");
        }

        protected async void OnSelectedLayoutChanged(object before, object after)
        {
            // The assignment in OnInitializing has a null previous value, so nothing is saved or
            // broadcast then.
            if (before == null)
            {
                return;
            }

            ((LayoutModel)before).SelectedColor = Color.Transparent;
            // The old entry was set to transparent above; the new entry is highlighted only after
            // the save and the broadcast.
            var model = (LayoutModel)after;

            // Load and SaveChanges are awaited here, so the message goes out only after the save
            // has completed.
            var appSettings = await _appStateStore.Load();
            appSettings.Layout = model.Layout;
            await _appStateStore.SaveChanges(appSettings);

            MessagingCenter.Instance.Send(new AppStateMessage { State = appSettings }, "AppState");

            model.SelectedColor = Color.FromHex("e3e3e3");
        }
    }
}
