/*
 * Drives a product picker with free-text search, a category filter and a multi-select label
 * filter. OnInitializing loads products and keeps those whose contract and accountancy name match
 * or are blank, then loads labels and derives categories from the kept products. Search text,
 * category name and label ids sit in fields that FilterProducts combines, and each change to one
 * of them rebuilds Products as a new collection. A double tap picks one product and closes the
 * page, while AddProducts closes it only when SelectedProducts holds something.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Store;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Unity;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace StaffApp.Core.ViewModels.Questions.Helpers
{
    public class SelectProductWithLabelViewModel : BasicNavigationViewModel
    {
        private readonly IStore<List<Product>> _productsStore;
        private readonly IStore<List<ProductLabel>> _productLabelsStore;
        private readonly string _contractGuid;
        private readonly string _accountancyName;
        /// <summary>
        /// OnInitializing sets this to the list narrowed by contract and accountancy name. Every
        /// filter pass starts from it.
        /// </summary>
        private List<Product> _productList;
        private List<ProductLabel> _productLabelList;
        private List<Category> _productCategorieList;
        /// <summary>
        /// Null or empty means there is no category restriction.
        /// </summary>
        private string _categoryFilter;
        /// <summary>
        /// Null or empty means there is no label restriction. Labels with these ids are also left
        /// out of ProductLabels.
        /// </summary>
        private List<int> _selectedLabelIds;

        private string _searchText;

        private ICommand _categorySelectionChangedCommand;
        private ICommand _labelSelectionChangedCommand;
        private ICommand _productDoubleTappedCommand;
        private ICommand _addProductsCommand;
        private ObservableCollection<Product> _products;
        private ObservableCollection<ProductLabel> _productLabels;
        private ObservableCollection<Category> _productCategories;
        /// <summary>
        /// This collection is typed as object. OnProductTapped fills it with one Product, and
        /// AddProducts only checks that it is not empty.
        /// </summary>
        private ObservableCollection<object> _selectedProducts;

        public SelectProductWithLabelViewModel(string contractGuid, string accountancyName)
        {
            IStorageFactory _storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _productsStore = _storageFactory.GetListStore<Product>();
            _productLabelsStore = _storageFactory.GetListStore<ProductLabel>();

            _contractGuid = contractGuid;
            _accountancyName = accountancyName;

            // Each Command<T> passes its parameter to the handler as the given event type.
            CategorySelectionChangedCommand = new Command<SelectionChangedEventArgs>(OnCategorySelectionChanged);
            LabelSelectionChangedCommand = new Command<SelectionChangedEventArgs>(OnLabelSelectionChanged);
            ProductDoubleTappedCommand = new Command<ItemDoubleTappedEventArgs>(OnProductTapped);
            AddProductsCommand = new Command(AddProducts);
            SelectedProducts = new ObservableCollection<object>();
        }

        public ICommand CategorySelectionChangedCommand
        {
            get => _categorySelectionChangedCommand;
            set
            {
                if (Equals(_categorySelectionChangedCommand, value))
                {
                    return;
                }

                _categorySelectionChangedCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand LabelSelectionChangedCommand
        {
            get => _labelSelectionChangedCommand;
            set
            {
                if (Equals(_labelSelectionChangedCommand, value))
                {
                    return;
                }

                _labelSelectionChangedCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand ProductDoubleTappedCommand
        {
            get => _productDoubleTappedCommand;
            set
            {
                if (Equals(_productDoubleTappedCommand, value))
                {
                    return;
                }

                _productDoubleTappedCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand AddProductsCommand
        {
            get => _addProductsCommand;
            set
            {
                if (Equals(_addProductsCommand, value))
                {
                    return;
                }

                _addProductsCommand = value;
                OnPropertyChanged();
            }
        }

        private void OnCategorySelectionChanged(SelectionChangedEventArgs eventArgs)
        {
            if (eventArgs.Value == null)
                _categoryFilter = null;
            // The null-conditional gives null when Value is null or is not a Category, which
            // clears the category filter.
            _categoryFilter = (eventArgs.Value as Category)?.Name;

            Products = Products = new ObservableCollection<Product>(FilterProducts());
        }

        private void OnLabelSelectionChanged(SelectionChangedEventArgs eventArgs)
        {
            if (eventArgs.Value == null)
                _selectedLabelIds = null;

            // Value is read as a multi-selection List<object>. Any other type yields an empty id
            // list and so applies no label filter.
            var selectedItems = eventArgs.Value as List<object>;

            // For example, labels with ids 3 and 7 selected give [3, 7]. Entries that are not
            // ProductLabel are dropped.
            _selectedLabelIds = selectedItems?.Select(x => (x as ProductLabel)?.Id).Where(x => x.HasValue).Select(x => x.Value)
                .ToList() ?? new List<int>();
            Products = new ObservableCollection<Product>(FilterProducts());
            // The label list is rebuilt so that labels already chosen disappear from the choices.
            ProductLabels = new ObservableCollection<ProductLabel>(FilterProductLabels());
        }


        /// <summary>
        /// This async void handler replaces any earlier selection with the tapped product and then
        /// closes the page. Tapped items that are not a Product are ignored.
        /// </summary>
        private async void OnProductTapped(ItemDoubleTappedEventArgs eventArgs)
        {
            var product = eventArgs.ItemData as Product;

            if (product != null)
            {
                SelectedProducts.Clear();
                SelectedProducts.Add(product);

                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Applies the filters lazily on top of _productList, then sorts by name and materialises
        /// the list. With no filter set, it returns every loaded product in name order.
        /// </summary>
        private List<Product> FilterProducts()
        {
            IEnumerable<Product> filteredProducts = _productList;

            if (!string.IsNullOrEmpty(_searchText))
            {
                // This is a case-insensitive substring match, so the search "bol" keeps both
                // "Bolt" and "Symbol".
                filteredProducts = filteredProducts.Where(p => p.Name.ToLower().Contains(_searchText.ToLower()));
            }

            if (!string.IsNullOrEmpty(_categoryFilter))
            {
                filteredProducts = filteredProducts.Where(p => p.Category == _categoryFilter);
            }

            if (_selectedLabelIds != null && _selectedLabelIds.Any())
            {
                // One Where per id makes the labels combine with AND, so ids [3, 7] keep only
                // products whose ProductLabelIds contain both. Each foreach iteration captures its
                // own id, so the deferred filters do not all see the last one.
                foreach (var selectedLabelId in _selectedLabelIds)
                {
                    filteredProducts = filteredProducts.Where(p => p.ProductLabelIds.Contains(selectedLabelId));
                }
            }

            return filteredProducts.OrderBy(p => p.Name)
                .ToList();
        }

        private List<ProductLabel> FilterProductLabels()
        {
            // Lists every label except those already selected, sorted by name.
            return _productLabelList.Where(l => _selectedLabelIds == null || !_selectedLabelIds.Contains(l.Id))
                .OrderBy(p => p.Name).ToList();
        }

        protected override async Task OnInitializing()
        {
            await base.OnInitializing();

            Page.Title = Localizations["Product_SelectProduct_Text"];

            try
            {
                _productList = await _productsStore.Load();

                // For example, a product with contract X and a blank accountancy name stays when
                // the page was opened for contract X. A product with contract Y is dropped.
                _productList = _productList
                    .Where(x => x.ContractGuid == _contractGuid || string.IsNullOrWhiteSpace(x.ContractGuid))
                    .Where(x => x.Accountancyname == _accountancyName || string.IsNullOrWhiteSpace(x.Accountancyname))
                    .ToList();
                // No filter is set yet at this point, so Products receives the full narrowed list
                // in name order.
                Products = new ObservableCollection<Product>(FilterProducts());

                _productLabelList = await _productLabelsStore.Load();
                ProductLabels = new ObservableCollection<ProductLabel>(FilterProductLabels());

                // Categories are built from Products, so this must run after Products is filled.
                // Each category's flag is taken from its group's first product in name order.
                _productCategorieList = Products
                    .GroupBy(x => x.Category)
                    .Select(x => new Category
                        {Name = x.Key, UseContractFiltering = x.First().UseContractFiltering})
                    .ToList();

                ProductCategories = new ObservableCollection<Category>(_productCategorieList.OrderBy(c => c.Name));
            }
            catch (Exception e)
            {
                // A load failure is logged, reported to App Center with the view model type, and
                // shown as a generic message. The page stays open with whatever was set before the
                // failure.
                Log.Warning(e, "Error OnSelectedItemChanged in " + GetType().FullName);
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    {"Type", GetType().FullName}
                });

                await DisplayAlert(Localizations["Error_Title"],
                    Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"],
                    Localizations["OK_Text"]);
            }
        }

        protected async void AddProducts()
        {
            try
            {
                // With nothing selected, the command does nothing and gives no feedback.
                if (SelectedProducts == null || !SelectedProducts.Any())
                    return;
                await Navigation.PopAsync();
            }
            catch (Exception e)
            {
                Log.Error(e, "AddProducts");

                await DisplayAlert(Localizations["Error_Title"],
                    Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"],
                    Localizations["OK_Text"]);
            }
        }

        public ObservableCollection<Product> Products
        {
            get => _products;
            set
            {
                if (Equals(_products, value))
                {
                    return;
                }

                _products = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ProductLabel> ProductLabels
        {
            get => _productLabels;
            set
            {
                if (Equals(_productLabels, value))
                {
                    return;
                }

                _productLabels = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Category> ProductCategories
        {
            get => _productCategories;
            set
            {
                if (Equals(_productCategories, value))
                {
                    return;
                }

                _productCategories = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<object> SelectedProducts
        {
            get => _selectedProducts;
            set
            {
                if (Equals(_selectedProducts, value))
                {
                    return;
                }

                _selectedProducts = value;
                OnPropertyChanged();
            }
        }

        public string ProductSearchText
        {
            get => _searchText;
            set
            {
                if (string.Equals(_searchText, value))
                {
                    return;
                }

                _searchText = value;
                OnPropertyChanged();
                // Products is rebuilt after the field changes because FilterProducts reads
                // _searchText.
                Products = new ObservableCollection<Product>(FilterProducts());
            }
        }
    }
}
