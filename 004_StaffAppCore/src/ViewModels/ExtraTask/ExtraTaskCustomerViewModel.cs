/*
 * First step of the extra-task flow: the user searches customers by text, picks one, and the
 * choice is written into the shared ExtraTask before the next page is pushed. Typing three or more
 * characters queries the online option list service for customers. Selecting a customer loads that
 * customer's locations, and the location count plus three configuration rules loaded during
 * initialization decide which page follows. The same ExtraTask instance is handed to each
 * following view model, which fills in further fields. Selections are reset to null after
 * navigation so the list can be tapped again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using Unity;
using Xamarin.Forms;
using ViewFactory = StaffApp.Core.Helpers.ViewFactory;

namespace StaffApp.Core.ViewModels.ExtraTask
{
    public class ExtraTaskCustomerViewModel : BasicNavigationViewModel
    {
        private readonly IStore<ConfigurationRules> _configurationStore;
        private readonly Store.ExtraTask _extraTask;
        private IOnlineActionService _optionListService;
        /// <summary>
        /// These permission flags are copied from the configuration rules in OnInitializing and
        /// stay false until it has run; they are also passed on to the location page.
        /// </summary>
        private bool _useExistingContract;
        private bool _createNewContract;
        private bool _createNewCustomer;

        public ExtraTaskCustomerViewModel(Store.ExtraTask extraTask)
        {
            _configurationStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<ConfigurationRules>();
            _extraTask = extraTask;
            NewCustomerCommand = new Command(NewCustomer);
        }
        ObservableCollection<Pair> _customers;

        public ObservableCollection<Pair> Customers
        {
            get { return _customers; }
            set
            {
                if (Equals(_customers, value)) return;
                _customers = value;
                OnPropertyChanged(nameof(Customers));
            }
        }
        Pair _selectedCustomer;

        public Pair SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                if (Equals(_selectedCustomer, value)) return;
                // The before and after values are captured around the assignment so the handler
                // can tell a fresh pick (before is null) from the reset to null that it performs
                // itself.
                var before = SelectedCustomer;
                _selectedCustomer = value;
                var after = SelectedCustomer;
                OnSelectedCustomerChanged(before, after);
                OnPropertyChanged(nameof(SelectedCustomer));
            }
        }
        
        string _customerSearchText;

        public string CustomerSearchText
        {
            get { return _customerSearchText; }
            set
            {
                if (string.Equals(_customerSearchText, value, StringComparison.Ordinal)) return;
                _customerSearchText = value;
                OnCustomerSearchTextChanged();
                OnPropertyChanged(nameof(CustomerSearchText));
            }
        }

        private ICommand _newCustomerCommand;

        public ICommand NewCustomerCommand
        {
            get => _newCustomerCommand;
            set
            {
                if (Equals(_newCustomerCommand, value)) return;
                _newCustomerCommand = value;
                OnPropertyChanged(nameof(NewCustomerCommand));
            }
        }

        /// <summary>
        /// Opens the customer creation page only if the rule allows it and waits for that page to
        /// close. It then puts the entered name into the search text, which runs a new search
        /// through the setter so the new customer can be picked.
        /// </summary>
        protected async void NewCustomer()
        {
            try
            {
                if (_createNewCustomer)
                {
                    var viewModel = new ExtraTaskCreateCustomerViewModel();
                    var view = ViewFactory.CreateView<ExtraTask_NewCustomer>(viewModel);
                    await PushAsync(view);
                    await WaitForClose(view, 300);

                    CustomerSearchText = viewModel.CustomerName.Value;
                }
                else
                {
                    await DisplayAlert(Localizations["NoPermission_Title"], Localizations["ExtTask_NoPermissionToCreateNewCustomer_Title"], null, Localizations["OK_Text"]);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged, reported to crash tracking with the view model type, and
                // shown to the user as a generic please-try-again message.
                Log.Error(e, nameof(NewCustomer));
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        protected override async Task OnInitializing()
        {
            Page.Title = Localizations["ExtTask_ExtraTask_Title"];
            // The service is resolved here rather than in the constructor, so searches and
            // selection handling depend on initialization having run.
            _optionListService = UnityConfig.Container.Resolve<IOnlineActionService>();

            var configrationrules = await _configurationStore.Load();
            _useExistingContract = configrationrules.HasExtraTaskUseExistingContractEnabled;
            _createNewContract = configrationrules.HasExtraTaskCreateNewContractEnabled;
            _createNewCustomer = configrationrules.HasExtraTaskCreateNewCustomerEnabled;
        }

        protected async void OnSelectedCustomerChanged(object before, object after)
        {
            // Acts only on a fresh pick. The final SelectedCustomer = null re-enters the setter
            // with before set to the chosen customer, so that call returns here instead of
            // navigating a second time.
            if (before != null)
                return;

            try
            {
            List<OptionList> locs = await _optionListService.GetList("Location", SelectedCustomer.Key);

            _extraTask.CustomerGuid = SelectedCustomer.Key;
            // A single location is taken without asking; for example, rules with existing-contract
            // on and new-contract off go straight to contract selection. Zero or several locations
            // go to the location picker, which repeats this same branching.
            if (locs.Count == 1)
            {
                _extraTask.LocationGuid = locs[0].ReferenceGuid;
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
            }
            else
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_SelectLocation>(
                    new ExtraTaskSelectLocationViewModel(_extraTask, locs, _useExistingContract, _createNewContract, _createNewCustomer)));
            }

            SelectedCustomer = null;
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(OnSelectedCustomerChanged));
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                });
                // The selection is cleared on failure too, so the same customer can be chosen
                // again.
                SelectedCustomer = null;
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        protected async void OnCustomerSearchTextChanged()
        {
            try
            {
                // Searches start at three characters; "ab" leaves the previous Customers list
                // unchanged, while "abc" queries. Each search replaces the collection with a new
                // one holding the results as key and display-text pairs.
                if (CustomerSearchText.Length > 2)
                {
                    List<OptionList> cbc = await _optionListService.GetList("Customer", CustomerSearchText);

                    Customers = new ObservableCollection<Pair>();

                    foreach (OptionList ol in cbc)
                    {
                        Customers.Add(new Pair(ol.ReferenceGuid, ol.DisplayText));
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(OnCustomerSearchTextChanged));
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
    }
}
