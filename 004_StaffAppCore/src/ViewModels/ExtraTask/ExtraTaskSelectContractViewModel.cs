/*
 * Lists the contracts of the customer already stored in the shared ExtraTask. On a pick it records
 * the contract key there and pushes the finish page. Earlier pages reach it on the
 * existing-contract path.
 */
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using ViewFactory = StaffApp.Core.Helpers.ViewFactory;

namespace StaffApp.Core.ViewModels.ExtraTask
{
    public class ExtraTaskSelectContractViewModel : BasicNavigationViewModel
    {
        private readonly IOnlineActionService _optionListService;
        private readonly Store.ExtraTask _extraTask;

        public ExtraTaskSelectContractViewModel(Store.ExtraTask extraTask)
        {
            _optionListService = UnityConfig.Container.Resolve<IOnlineActionService>();
            _extraTask = extraTask;
        }

        ObservableCollection<Pair> _contracts;

        public ObservableCollection<Pair> Contracts
        {
            get { return _contracts; }
            set
            {
                if (Equals(_contracts, value)) return;
                _contracts = value;
                OnPropertyChanged(nameof(Contracts));
            }
        }

        Pair _selectedContract;

        public Pair SelectedContract
        {
            get { return _selectedContract; }
            set
            {
                if (Equals(_selectedContract, value)) return;
                var before = SelectedContract;
                _selectedContract = value;
                var after = SelectedContract;
                OnSelectedContractChanged(before, after);
                OnPropertyChanged(nameof(SelectedContract));
            }
        }

        protected override async Task OnInitializing()
        {
            await base.OnInitializing();
            Page.Title = Localizations["ExtTask_ExtraTask_Title"];
            try
            {
                // The collection is assigned before the request, so a failed request still leaves
                // an empty list bound to the view.
                Contracts = new ObservableCollection<Pair>();
                // Depends on CustomerGuid having been set by the customer page before this page is
                // created; the service is queried with that key.
                List<OptionList> cbc = await _optionListService.GetList("Contract", _extraTask.CustomerGuid);

                foreach (OptionList ol in cbc)
                {
                    Contracts.Add(new Pair(ol.ReferenceGuid, ol.DisplayText));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(OnInitializing));
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        protected async void OnSelectedContractChanged(object before, object after)
        {
            // Runs only for a fresh pick; the reset to null below re-enters the setter with the
            // contract as before and is skipped.
            if (before == null)
            {
                // Only ContractGuid is set on this path; ContractCategoryGuid is set only by the
                // category page.
                _extraTask.ContractGuid = SelectedContract.Key;
                await PushAsync(ViewFactory.CreateView<ExtraTask_End>(new ExtraTaskFinishViewModel(_extraTask)));
                SelectedContract = null;
            }
        }
    }
}
