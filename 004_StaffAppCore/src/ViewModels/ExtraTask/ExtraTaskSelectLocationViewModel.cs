/*
 * Shown when a customer has zero or several locations. It lists the locations handed over by the
 * customer page and, on a pick, stores the location key in the shared ExtraTask. The permission
 * flags come from the caller rather than from configuration, and the same branching as on the
 * customer page decides the next page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using Xamarin.Forms;
using ViewFactory = StaffApp.Core.Helpers.ViewFactory;

namespace StaffApp.Core.ViewModels.ExtraTask
{
    public class ExtraTaskSelectLocationViewModel : BasicNavigationViewModel
    {
        private readonly Store.ExtraTask _extraTask;
        private bool _useExistingContract;
        private bool _createNewContract;
        private bool _createNewCustomer;

        public ExtraTaskSelectLocationViewModel(Store.ExtraTask extraTask, List<OptionList> locs, bool useExistingContract, bool createNewContract, bool createNewCustomer)
        {
            _extraTask = extraTask;
            _createNewContract = createNewContract;
            _createNewCustomer = createNewCustomer;
            _useExistingContract = useExistingContract;
            // Locations are filled in the constructor from the caller's list, so the page needs no
            // service call; an empty list shows an empty page.
            Locations = new ObservableCollection<Pair>();
            foreach (var loc in locs)
            {
                Locations.Add(new Pair(loc.ReferenceGuid, loc.DisplayText));
            }
        }

        ObservableCollection<Pair> _locations;

        public ObservableCollection<Pair> Locations
        {
            get { return _locations; }
            set
            {
                if (Equals(_locations, value)) return;
                _locations = value;
                OnPropertyChanged(nameof(Locations));
            }
        }
        Pair _selectedLocation;

        public Pair SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                if (Equals(_selectedLocation, value)) return;
                var before = SelectedLocation;
                _selectedLocation = value;
                var after = SelectedLocation;
                OnSelectedLocationChanged(before, after);
                OnPropertyChanged(nameof(SelectedLocation));
            }
        }
        protected override async System.Threading.Tasks.Task OnInitializing()
        {
            await base.OnInitializing();

            Page.Title = Localizations["ExtTask_ExtraTask_Title"];
        }
        protected async void OnSelectedLocationChanged(object before, object after)
        {
            // Ignores the reset to null at the end, which re-enters the setter with a non-null
            // before value.
            if (before != null)
                return;

            _extraTask.LocationGuid = SelectedLocation.Key;

            // If both contract options are allowed, the choice page opens; if exactly one is
            // allowed, that path opens directly; if neither is, the flow skips to the finish page.
            // Example: useExisting false and createNew true opens category selection.
            if (_useExistingContract && _createNewContract)
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_ChooseNewOrExisting>(new ExtraTaskNewOrExistingViewModel(_extraTask)));
            }
            else if (_useExistingContract)
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_SelectContract>(new ExtraTaskSelectContractViewModel(_extraTask)));
            }
            else if (_createNewContract)
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_SelectCategory>(new ExtraTaskSelectCategoryViewModel(_extraTask)));
            }
            else
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_End>(new ExtraTaskFinishViewModel(_extraTask)));

            }

            // The selection is cleared after navigation so the same location can be picked again
            // on return.
            SelectedLocation = null;
        }
    }
}
