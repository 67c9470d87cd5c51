/*
 * Lets the user pick one product in two steps through a single bound string list. OnInitializing
 * loads every product, builds categories from products that match the contract or have none, and
 * puts the category names into Items. The first selection through SelectedItem replaces Items with
 * the sorted product names of that category, and the next selection sets SelectedProduct and
 * closes the page. The _categorySelected flag decides which step a selection belongs to.
 * OnInitializing must fill _categories and _allProducts before any selection is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using StaffApp.Core.Store;
using Serilog;
using Unity;

namespace StaffApp.Core.ViewModels.Questions.Helpers
{
    public class SelectProductViewModel : BasicNavigationViewModel
    {
        private readonly IStore<List<Product>> _productsStore;
        private readonly string _contractGuid;
        
        /// <summary>
        /// This holds the full store contents. The product step filters this list by category only,
        /// not the contract-narrowed set used to build the categories.
        /// </summary>
        private List<Product> _allProducts;
        private List<Category> _categories;
        private List<Product> _filteredProducts;

        /// <summary>
        /// This stays false until a category has been taken, and after that every change of
        /// SelectedItem is read as a product name. Nothing shown sets it back to false.
        /// </summary>
        private bool _categorySelected;

        private string[] _items;
        private string _selectedItem;
        private Product _selectedProduct;
                
        public SelectProductViewModel(string contractGuid) : base()
        {
            IStorageFactory _storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _productsStore = _storageFactory.GetListStore<Product>();

            _contractGuid = contractGuid;

            _categorySelected = false;
        }
        
        protected override async Task OnInitializing()
        {
            await base.OnInitializing();

            Page.Title = Localizations["Product_SelectProduct_Text"];

            try
            {                
                _allProducts = await _productsStore.Load();

                // This builds one Category per distinct category name, and its flag comes from the
                // group's first product. For products Tools/true then Tools/false, the category
                // gets true.
                _categories = _allProducts
                    .Where(x => x.ContractGuid == _contractGuid || string.IsNullOrWhiteSpace(x.ContractGuid))
                    .GroupBy(x => x.Category)
                    .Select(x => new Category { Name = x.Key, UseContractFiltering = x.First().UseContractFiltering }) // We select a value instead of the string of the key category name because we need the UseContractFiltering property.
                    .ToList();

                var items = _categories.Select(x => x.Name).Distinct().ToList();

                // If no category exists at all, the user is told so and the page closes.
                if (items.Any())
                {
                    Items = items.ToArray();
                }
                else
                {
                    await DisplayAlert(Localizations["Info_Alert"], Localizations["Prod_NoCategoriesFound"], Localizations["OK_Text"]);

                    await Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                // A failure is logged, reported to App Center with the view model type, and shown
                // as a generic error. The page stays open.
                Log.Warning(e, "Error OnSelectedItemChanged in " + GetType().FullName);

                Crashes.TrackError(e, new Dictionary<string, string>
                { { "Type", GetType().FullName } });

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        public string[] Items
        {
            get => _items;
            set
            {
                // This is a reference comparison, so a new array with equal contents still
                // replaces the list and raises the change.
                if (Equals(_items, value))
                {
                    return;
                }

                _items = value;
                OnPropertyChanged();
            }
        }

        public string SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (string.Equals(_selectedItem, value))
                {
                    return;
                }

                // The value is stored before the handler runs, since OnSelectedItemChanged reads
                // SelectedItem.
                _selectedItem = value;

                OnSelectedItemChanged();
                OnPropertyChanged();
            }
        }

        public Product SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                if (Equals(_selectedProduct, value))
                {
                    return;
                }

                _selectedProduct = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is async void, so the setter does not wait for it and OnPropertyChanged runs once
        /// the first await yields. Errors are caught here instead of reaching the setter.
        /// </summary>
        protected async void OnSelectedItemChanged()
        {
            try
            {
                if (!_categorySelected)
                {
                    // A name that matches no category, such as null, leaves all state unchanged.
                    var selectedCategoryModel = _categories.FirstOrDefault(x => x.Name == SelectedItem);

                    if (selectedCategoryModel == null)
                    {
                        return;
                    }

                    bool useContractFiltering = selectedCategoryModel.UseContractFiltering;

                    var filteredProducts = _allProducts.Where(x => x.Category == selectedCategoryModel.Name);

                    // With contract filtering on, only products that carry this exact contract and
                    // have their own flag set are kept. A product with a blank contract that
                    // helped build the category is therefore dropped here.
                    if (useContractFiltering)
                    {
                        //Filter based on contract GUID against the ContractGUID field. 
                        filteredProducts = filteredProducts.Where(x => x.ContractGuid == _contractGuid && x.UseContractFiltering);
                    }

                    _filteredProducts = filteredProducts.ToList();

                    if (!_filteredProducts.Any())
                    {
                        await DisplayAlert(Localizations["Info_Alert"], Localizations["Prod_NoProductsFound"], Localizations["OK_Text"]);

                        await Navigation.PopAsync();
                    }

                    // Items now lists the sorted product names, and the flag moves the view to the
                    // product step.
                    Items = _filteredProducts.OrderBy(x => x.Name).Select(x => x.Name).ToArray();
                    _categorySelected = true;
                }
                else
                {
                    // The first product with the chosen name wins. If none matches,
                    // SelectedProduct becomes null and the page still closes.
                    SelectedProduct = _filteredProducts.FirstOrDefault(x => x.Name == SelectedItem);

                    await Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error OnSelectedItemChanged in " + GetType().FullName);

                Crashes.TrackError(e, new Dictionary<string, string>
                { { "Type", GetType().FullName } });

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
    }
}
