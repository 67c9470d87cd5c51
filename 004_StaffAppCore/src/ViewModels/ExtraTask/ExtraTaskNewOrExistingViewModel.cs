/*
 * Lets the user choose between creating a new contract and using an existing one; the customer and
 * location pages push it when both are allowed. OnInitializing builds the option list from
 * localized texts according to the configuration rules. The picked text is compared with the
 * localized new-contract text to decide whether category selection or contract selection comes
 * next. The shared ExtraTask is passed on unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using StaffApp.Core.Helpers;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using Unity;
using Xamarin.Forms;
using ViewFactory = StaffApp.Core.Helpers.ViewFactory;

namespace StaffApp.Core.ViewModels.ExtraTask
{
    public class ExtraTaskNewOrExistingViewModel : BasicNavigationViewModel
    {
        private readonly IStore<ConfigurationRules> _configurationStore;
        private readonly Store.ExtraTask _extraTask;
        /// <summary>
        /// These are localization keys, so the list shows translated texts. The selection handler's
        /// comparison relies on the same lookup returning the same string again.
        /// </summary>
        private readonly string newContractKey = "ExtTask_NewContract_Option";
        private readonly string existingContractKey = "ExtTask_ExistingContract_Option";

        public ExtraTaskNewOrExistingViewModel(Store.ExtraTask extraTask)
        {
            _configurationStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<ConfigurationRules>();
            _extraTask = extraTask;
        }

        protected override async Task OnInitializing()
        {
            Page.Title = Localizations["ExtTask_ExtraTask_Title"];
            var configrationrules = await _configurationStore.Load();
            bool useExistingContract = configrationrules.HasExtraTaskUseExistingContractEnabled;
            bool createNewContract = configrationrules.HasExtraTaskCreateNewContractEnabled;

            // New contract comes first, then existing. If only one rule is enabled the list has
            // one entry, and if neither is enabled the list is empty.
            List<string> list = new List<string>();
            if (createNewContract)
            {
                list.Add(Localizations[newContractKey]);
            }
            if (useExistingContract)
            {
                list.Add(Localizations[existingContractKey]);
            }
            NewOrExistingList = list;
        }
        List<string> _newOrExistingList;
        public List<string> NewOrExistingList
        {
            get { return _newOrExistingList; }
            protected set
            {
                if (Equals(_newOrExistingList, value)) return;
                _newOrExistingList = value;
                OnPropertyChanged(nameof(NewOrExistingList));
            }
        }

        string _selectedNewOrExisting;
        public string SelectedNewOrExisting
        {
            get { return _selectedNewOrExisting; }
            set
            {
                if (string.Equals(_selectedNewOrExisting, value, StringComparison.Ordinal)) return;
                var before = SelectedNewOrExisting;
                _selectedNewOrExisting = value;
                var after = SelectedNewOrExisting;
                OnSelectedNewOrExistingChanged(before, after);
                OnPropertyChanged(nameof(SelectedNewOrExisting));
            }
        }
        protected async void OnSelectedNewOrExistingChanged(object before, object after)
        {
            // Skips the reset to null done at the end, which re-enters the setter with a non-null
            // before value.
            if (before != null)
                return;
            // Any selection other than the new-contract text, including the existing-contract
            // text, leads to contract selection.
            if (Localizations[newContractKey] == SelectedNewOrExisting)
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_SelectCategory>(new ExtraTaskSelectCategoryViewModel(_extraTask)));
            }
            else
            {
                await PushAsync(ViewFactory.CreateView<ExtraTask_SelectContract>(new ExtraTaskSelectContractViewModel(_extraTask)));
            }

            SelectedNewOrExisting = null;
        }
    }
}
