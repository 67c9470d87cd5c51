/*
 * Lets the user edit an invoice line's price and VAT category on a page, keeping a
 * price-excluding-VAT text and a price-including-VAT text in step. Each public price setter parses
 * the typed text, writes the excl price straight into the shared InvoiceLine and updates the other
 * text through its underscore property. OnInitializing loads the VAT categories and fills both
 * texts before the user edits anything. Only ChangeProductCommand copies the chosen VAT category
 * into the line, then closes the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Serilog;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;
using StaffApp.Core.Helpers;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using System.Linq;

namespace StaffApp.Core.ViewModels.Questions.Helpers
{
    public class ChangeProductViewModel : BasicNavigationViewModel
    {

        /// <summary>
        /// Fallback VAT guid, used only when the line's VATPercentageGuid is "999" at
        /// initialization.
        /// </summary>
        private readonly string _planningCustomerDefaultVatGuid;
        private readonly IStore<List<VatCategory>> _vatCategoriesStore;

        private string _priceInclVAT;
        /// <summary>
        /// Writing here changes only the text and notifies both property names. The public setter's
        /// parse and conversion never run, so code can update this field without recalculating the
        /// other field or the stored price.
        /// </summary>
        public string _PriceInclVAT
        {
            get => _priceInclVAT;
            set
            {
                if (!string.Equals(_priceInclVAT, value, StringComparison.Ordinal))
                {
                    _priceInclVAT = value;
                    OnPropertyChanged(nameof(PriceInclVAT));
                    OnPropertyChanged(nameof(this._PriceInclVAT));
                }
            }
        }

        private string _priceExclVAT;

        public string _PriceExclVAT
        {
            get => _priceExclVAT;
            set
            {
                if (!string.Equals(_priceExclVAT, value, StringComparison.Ordinal))
                {
                    _priceExclVAT = value;
                    OnPropertyChanged(nameof(PriceExclVAT));
                    OnPropertyChanged(nameof(this._PriceExclVAT));
                }
            }
        }

        private bool _showPrices;
        public bool ShowPrices
        {
            get => _showPrices;
            set
            {
                if (this._showPrices == value)
                {
                    return;
                }

                this._showPrices = value;
                OnPropertyChanged(nameof(ShowPrices));
            }
        }

        /// <summary>
        /// Editing the excl text recalculates the incl text with the selected category's
        /// percentage. For example, "100" at 21% gives 100 * 121 / 100 = 121. The incl text is
        /// computed from the unrounded parsed value.
        /// </summary>
        public string PriceExclVAT
        {
            get => this._PriceExclVAT;
            set
            {
                if (!string.Equals(PriceExclVAT, value, StringComparison.Ordinal))
                {
                    this._PriceExclVAT = value;
                    // The text is read in the current culture; text that is not a number (such as
                    // an emptied field) leaves the stored price and the incl text as they were.
                    if (decimal.TryParse(value, out decimal price))
                    {
                        // The stored price keeps at most 6 decimals.
                        InvoiceLineModel.PriceExclVAT = Math.Round(price, 6);
                        _PriceInclVAT = (price * (100 + SelectedVatCategory.Percentage) / 100).ToString();
                    }
                    OnPropertyChanged(nameof(PriceExclVAT));
                }
            }
        }

        /// <summary>
        /// Editing the incl text works in reverse: the excl price is derived from it. For example,
        /// "121" at 21% gives 121 * 100 / 121 = 100, and "100" at 21% gives 82.6446280991…, stored
        /// as 82.644628.
        /// </summary>
        public string PriceInclVAT
        {
            get => this._PriceInclVAT;
            set
            {
                if (!string.Equals(PriceInclVAT, value, StringComparison.Ordinal))
                {
                    this._PriceInclVAT = value;
                    if (decimal.TryParse(value, out decimal price))
                    {
                        InvoiceLineModel.PriceExclVAT = Math.Round(price * 100 / (100 + SelectedVatCategory.Percentage), 6);
                        // The excl text shows the rounded stored value, not the unrounded
                        // quotient.
                        _PriceExclVAT = InvoiceLineModel.PriceExclVAT.ToString();
                    }
                    OnPropertyChanged(nameof(PriceInclVAT));
                }
            }
        }

        /// <summary>
        /// The VAT category store comes from the Unity container. The ShowPrices argument goes
        /// through the property setter, so binding listeners are notified.
        /// </summary>
        public ChangeProductViewModel(InvoiceLine invoiceLineModel, string planningCustomerDefaultVatGuid, bool ShowPrices)
        {
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _vatCategoriesStore = storageFactory.GetListStore<VatCategory>(false);
            this.InvoiceLineModel = invoiceLineModel;
            _planningCustomerDefaultVatGuid = planningCustomerDefaultVatGuid;
            this.ShowPrices = ShowPrices;
            this.ChangeProductCommand = new Command(this.ChangeProduct);
        }

        /// <summary>
        /// Runs before editing begins. The categories must be loaded before SelectedVatCategory can
        /// be matched against them.
        /// </summary>
        protected override async Task OnInitializing()
        {
            Page.Title = Localizations["Product_ChangeInformation_Title"];
            VatCategories = await _vatCategoriesStore.Load();

            if (InvoiceLineModel.VATPercentageGuid == "999")
            {
                // The line itself is changed here, so the replacement guid stays on the line even
                // if the page is left without saving.
                InvoiceLineModel.VATPercentageGuid = _planningCustomerDefaultVatGuid;
            }

            // The picker starts on the category whose ReferenceGuid equals the line's guid.
            SelectedVatCategory = VatCategories.FirstOrDefault(x => x.ReferenceGuid == InvoiceLineModel.VATPercentageGuid);
            // The starting incl text uses the line's stored VATPercentage, not the matched
            // category's Percentage. It is rounded to 6 decimals.
            _PriceInclVAT = Math.Round((InvoiceLineModel.PriceExclVAT * (100 + InvoiceLineModel.VATPercentage) / 100), 6).ToString();
            _PriceExclVAT = InvoiceLineModel.PriceExclVAT.ToString();
        }

        private ICommand _changeProductCommand;
        public ICommand ChangeProductCommand
        {
            get { return this._changeProductCommand; }
            set
            {
                if (Equals(_changeProductCommand, value))
                {
                    return;
                }

                _changeProductCommand = value;
                OnPropertyChanged(nameof(ChangeProductCommand));
            }
        }

        private List<VatCategory> _VatCategories;
        public List<VatCategory> VatCategories
        {
            get => this._VatCategories;
            protected set
            {
                if (Equals(_VatCategories, value))
                {
                    return;
                }

                _VatCategories = value;
                OnPropertyChanged(nameof(VatCategories));
            }
        }

        private VatCategory _selectedVatCategory;
        /// <summary>
        /// Sets the category without touching the prices, notifying both property names.
        /// </summary>
        public VatCategory _SelectedVatCategory
        {
            get => this._selectedVatCategory;
            set
            {
                if (Equals(this._selectedVatCategory, value))
                {
                    return;
                }

                this._selectedVatCategory = value;
                OnPropertyChanged(nameof(SelectedVatCategory));
                OnPropertyChanged(nameof(this._SelectedVatCategory));
            }
        }

        /// <summary>
        /// Choosing another category keeps the stored excl price and recalculates only the incl
        /// text. For example, an excl price of 100 switched to 9% shows 109.
        /// </summary>
        public VatCategory SelectedVatCategory
        {
            get => this._SelectedVatCategory;
            set
            {
                if (Equals(SelectedVatCategory, value))
                {
                    return;
                }

                this._SelectedVatCategory = value;
                _PriceInclVAT = (InvoiceLineModel.PriceExclVAT * (100 + SelectedVatCategory.Percentage) / 100).ToString();
                OnPropertyChanged(nameof(SelectedVatCategory));
            }
        }

        public InvoiceLine InvoiceLineModel { get; }

        /// <summary>
        /// Price edits have already been written into the shared InvoiceLine as they were typed.
        /// This command adds the category's guid, description and percentage, then pops the page.
        /// </summary>
        protected async void ChangeProduct()
        {
            try
            {
                InvoiceLineModel.VATPercentageGuid = SelectedVatCategory.ReferenceGuid;
                InvoiceLineModel.VATPercentageDescription = SelectedVatCategory.Description;
                InvoiceLineModel.VATPercentage = SelectedVatCategory.Percentage;

                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // On any failure the error is logged twice, reported to App Center with this
                // type's name, and shown to the user in a localized alert. If the pop did not
                // happen, the page stays open.
                Log.Error(ex, nameof(ChangeProduct));
                Log.Warning(ex, "Error ChangeProductImplementation in " + this.GetType().FullName);
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {
                        { "Type", this.GetType().FullName }
                });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
    }
}
