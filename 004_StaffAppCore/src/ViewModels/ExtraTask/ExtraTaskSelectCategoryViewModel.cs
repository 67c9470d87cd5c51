/*
 * Lists contract categories from the online service. When one is picked, its key is stored as the
 * contract category on the shared ExtraTask and the finish page is pushed. Earlier pages push this
 * page on the new-contract path.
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
    public class ExtraTaskSelectCategoryViewModel : BasicNavigationViewModel
    {
        private readonly Store.ExtraTask _extraTask;
        private IOnlineActionService optionListService;

        public ExtraTaskSelectCategoryViewModel(Store.ExtraTask extraTask)
        {
            _extraTask = extraTask;
        }

        ObservableCollection<Pair> _categories;

        public ObservableCollection<Pair> Categories
        {
            get { return _categories; }
            set
            {
                if (Equals(_categories, value)) return;
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        Pair _selectedCategory;

        public Pair SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (Equals(_selectedCategory, value)) return;
                var before = SelectedCategory;
                _selectedCategory = value;
                var after = SelectedCategory;
                OnSelectedCategoryChanged(before, after);
                OnPropertyChanged(nameof(SelectedCategory));
            }
        }

        protected override async Task OnInitializing()
        {
            await base.OnInitializing();
            // The service is resolved during initialization, not in the constructor.
            optionListService = UnityConfig.Container.Resolve<IOnlineActionService>();

            Page.Title = Localizations["ExtTask_ExtraTask_Title"];
            try
            {
                // The collection is assigned before the request, so the view has an empty list
                // even if the request fails.
                Categories = new ObservableCollection<Pair>();

                // Unlike the contract and location lookups, no customer or location key is passed
                // here; the second argument is empty.
                List<OptionList> cbc = await optionListService.GetList("ContractCategory", "");

                foreach (OptionList ol in cbc)
                {
                    Categories.Add(new Pair(ol.ReferenceGuid, ol.DisplayText));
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

        protected async void OnSelectedCategoryChanged(object before, object after)
        {
            // Runs only for a fresh pick; the reset to null afterwards arrives with the category
            // as before and is ignored.
            if (before == null)
            {
                _extraTask.ContractCategoryGuid = SelectedCategory.Key;
                await PushAsync(ViewFactory.CreateView<ExtraTask_End>(new ExtraTaskFinishViewModel(_extraTask)));
                SelectedCategory = null;
            }
        }
    }
}
