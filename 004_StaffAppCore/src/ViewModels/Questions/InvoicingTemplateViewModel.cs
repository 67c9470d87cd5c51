/*
 * Backs an invoicing question screen. It loads the planning's invoice lines into an internal list
 * and lets the user add products from a selection page, edit a line on a change page or remove it.
 * It recomputes the excl-VAT, VAT and incl-VAT totals after every change. Each edit goes to
 * _internalInvoiceLines and then through RefreshInvoiceLines, which recalculates the totals and
 * republishes the list as InvoiceLines for binding. OnInitializing has to run before the commands
 * have lines to work on, because it loads the configuration and fills the list. A localized
 * payment choice is mapped to PaymentMethod whenever SelectedInvoicingOption changes.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Log = Serilog.Log;
using Unity.Resolution;
using StaffApp.Core.ViewModels.Questions.Helpers;

namespace StaffApp.Core.ViewModels.Questions
{
    /// <summary>
    /// A question view model whose answer is a set of invoice lines plus a payment method, not a
    /// string value; see GetValue.
    /// </summary>
    public class InvoicingTemplateViewModel : QuestionViewModel
    {
        //Getters and Setters
        #region Getters and Setters
        #region properties
        #region Commands
        public ICommand AddProductCommand
        {
            get => addProductCommand;
            protected set
            {
                // Setters skip identical values, so bindings only get PropertyChanged when the
                // command instance actually changes.
                if (Equals(addProductCommand, value)) return;
                addProductCommand = value;
                OnPropertyChanged(nameof(AddProductCommand));
            }
        }
        public ICommand ChangeProductCommand
        {
            get => changeProductCommand;
            protected set
            {
                if (Equals(changeProductCommand, value)) return;
                changeProductCommand = value;
                OnPropertyChanged(nameof(ChangeProductCommand));
            }
        }
        public ICommand DeleteProductCommand
        {
            get => deleteProductCommand;
            protected set
            {
                if (Equals(deleteProductCommand, value)) return;
                deleteProductCommand = value;
                OnPropertyChanged(nameof(DeleteProductCommand));
            }
        }
        public ICommand AmountChangedCommand
        {
            get => amountChangedCommand;
            protected set
            {
                if (Equals(amountChangedCommand, value)) return;
                amountChangedCommand = value;
                OnPropertyChanged(nameof(AmountChangedCommand));
            }
        }
        #endregion
        
        /// <summary>
        /// Supplies the existing invoice lines and the contract and accountancy data for product
        /// selection. It also gives the customer language used for translations and the default
        /// customer VAT values that replace the marker VAT reference.
        /// </summary>
        public Planning Planning { get; }
        /// <summary>
        /// When false, CalculateInvoiceTotals leaves the decimal totals at zero and does not touch
        /// the euro strings.
        /// </summary>
        public bool ShowInvoicing
        {
            get => showInvoicing;
            set
            {
                if (showInvoicing == value) return;
                showInvoicing = value;
                OnPropertyChanged(nameof(ShowInvoicing));
            }
        }
        public List<string> InvoicingOptions
        {
            get => invoicingOptions;
            protected set
            {
                if (Equals(invoicingOptions, value)) return;
                invoicingOptions = value;
                OnPropertyChanged(nameof(InvoicingOptions));
            }
        }
        public string SelectedInvoicingOption
        {
            get => selectedInvoicingOption;
            set
            {
                // This comparison ignores case under the current culture, so re-selecting the same
                // text in another case neither remaps PaymentMethod nor notifies. The mapping in
                // OnSelectedInvoicingOptionChanged compares exactly.
                if (string.Equals(selectedInvoicingOption, value, StringComparison.CurrentCultureIgnoreCase)) return;
                selectedInvoicingOption = value;
                // PaymentMethod is updated before SelectedInvoicingOption is announced, so a
                // handler reacting to the selection already sees the matching method.
                OnSelectedInvoicingOptionChanged();
                OnPropertyChanged(nameof(SelectedInvoicingOption));
            }
        }
        public ObservableCollection<InvoiceLineItem> InvoiceLines
        {
            get => invoiceLines;
            set
            {
                // There is no equality check here, so every RefreshInvoiceLines assignment raises
                // PropertyChanged and the list rebinds even when the same lines come back.
                invoiceLines = value;
                OnPropertyChanged(nameof(InvoiceLines));
            }
        }

        public PaymentMethod PaymentMethod
        {
            get => paymentMethod;
            set
            {
                if (paymentMethod == value) return;
                paymentMethod = value;
                OnPropertyChanged(nameof(PaymentMethod));
            }
        }

        /// <summary>
        /// These display strings are derived from the decimal totals at the end of
        /// CalculateInvoiceTotals. They are only reassigned when invoicing is shown.
        /// </summary>
        public string TotalExclVatEuro
        {
            get => totalExclVatEuro;
            protected set
            {
                if (string.Equals(totalExclVatEuro, value, StringComparison.CurrentCultureIgnoreCase)) return;
                totalExclVatEuro = value;
                OnPropertyChanged(nameof(TotalExclVatEuro));
            }
        }
        public string TotalIncVatEuro
        {
            get => totalIncVatEuro;
            protected set
            {
                if (string.Equals(totalIncVatEuro, value, StringComparison.CurrentCultureIgnoreCase)) return;
                totalIncVatEuro = value;
                OnPropertyChanged(nameof(TotalIncVatEuro));
            }
        }
        public string VATEuro
        {
            get => vatEuro;
            protected set
            {
                if (string.Equals(vatEuro, value, StringComparison.CurrentCultureIgnoreCase)) return;
                vatEuro = value;
                OnPropertyChanged(nameof(VATEuro));
            }
        }
        public decimal TotalExclVat
        {
            get => totalExclVat;
            set
            {
                if (decimal.Equals(totalExclVat, value)) return;
                totalExclVat = value;
                OnPropertyChanged(nameof(TotalExclVat));
            }
        }
        public decimal TotalIncVat
        {
            get => totalIncVat;
            set
            {
                if (decimal.Equals(totalIncVat, value)) return;
                totalIncVat = value;
                OnPropertyChanged(nameof(TotalIncVat));
            }
        }
        public decimal VAT
        {
            get => vat;
            set
            {
                if (decimal.Equals(vat, value)) return;
                vat = value;
                OnPropertyChanged(nameof(VAT));
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Localization keys whose texts both fill InvoicingOptions and are compared against the
        /// selection, so both sides have to come from the same Localizations lookup.
        /// </summary>
        private const string notPaidKey = "AddPlanInfo_NotPaid_Text";
        private const string paidCashKey = "AddPlanInfo_PaidInCash_Text";
        private const string paidCardKey = "AddPlanInfo_PaidByCard_Text";

        private readonly IStore<ConfigurationRules> _configurationStore;
        private ConfigurationRules _configuration;
        private bool _showPrices;
        /// <summary>
        /// The master list that every add, change and delete edits; InvoiceLines is only its
        /// published copy for the view.
        /// </summary>
        private readonly ObservableCollection<InvoiceLineItem> _internalInvoiceLines;
        private readonly ExecutionRegistration _registration;
        /// <summary>
        /// Passed on to each InvoiceLineItem; this view model's own alert and option texts use
        /// Localizations instead.
        /// </summary>
        private readonly DefaultValueDictionary<string, string> _localizations;

        private ICommand addProductCommand;
        private ICommand changeProductCommand;
        private ICommand deleteProductCommand;
        private ICommand amountChangedCommand;
        private bool showInvoicing;
        private List<string> invoicingOptions;
        private string selectedInvoicingOption;
        private ObservableCollection<InvoiceLineItem> invoiceLines;
        private PaymentMethod paymentMethod;
        private string totalExclVatEuro;
        private string totalIncVatEuro;
        private string vatEuro;
        private decimal totalExclVat;
        private decimal totalIncVat;
        private decimal vat;

        /// <summary>
        /// Only wires up the commands and resolves the configuration store from the Unity
        /// container. The configuration and the lines are not loaded until OnInitializing.
        /// </summary>
        public InvoicingTemplateViewModel(
            FeedbackItem feedbackItem, 
            Planning planning, 
            ExecutionRegistration registration, 
            bool showInvoicing,
            DefaultValueDictionary<string, string> localizations,
            bool showPrices)
            : base(feedbackItem)
        {
            Planning = planning;
            ShowInvoicing = showInvoicing;
            _showPrices = showPrices;

            _registration = registration;
            _localizations = localizations;

            // Change and delete take the tapped line as their command parameter, hence
            // Command<object>.
            AddProductCommand = new Command(AddProduct);
            ChangeProductCommand = new Command<object>(ChangeProduct);
            DeleteProductCommand = new Command<object>(DeleteProduct);
            AmountChangedCommand = new Command(AmountChanged);

            _internalInvoiceLines = new ObservableCollection<InvoiceLineItem>();

            //Dependency injection
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _configurationStore = storageFactory.GetItemStore<ConfigurationRules>(false);
        }

        /// <summary>
        /// The answer is kept in InvoiceLines, PaymentMethod and the totals, so asking this
        /// question for a single string value always throws.
        /// </summary>
        public override string GetValue()
        {
            throw new InvalidOperationException("GetValue should not be called for the InvoicingTemplateViewModel");
        }

        protected override async Task OnInitializing()
        {
            await base.OnInitializing();

            // The configuration is awaited first because each loaded line's IsNew flag is taken
            // from HasEditInvoiceEnabled.
            _configuration = await _configurationStore.Load();

            // The order of the three texts sets the order of the payment choices. Any text other
            // than the cash and card ones maps to PaymentMethod.None.
            InvoicingOptions = new List<string>() {
                Localizations[notPaidKey],
                Localizations[paidCashKey],
                Localizations[paidCardKey]
            };

            //Instantiate values
            TotalExclVat = decimal.Zero;
            TotalIncVat = decimal.Zero;
            VAT = decimal.Zero;

            // A fresh, empty published list is set before loading, so the view starts from nothing
            // even when the planning has no lines.
            InvoiceLines = new ObservableCollection<InvoiceLineItem>();

            try
            {
                // Loaded lines receive the view model's registration, unlike lines added through
                // AddProduct, which get null.
                foreach (var item in Planning.InvoiceLines.Select(x => new InvoiceLineItem(x, _localizations, _registration)))
                {
                    item.IsNew = _configuration.HasEditInvoiceEnabled;

                    //This is the given reference for the default vat percentage of the customer
                    if (item.VATPercentageGuid == "999")
                    {
                        item.VATPercentage = Planning.DefaultCustomerVATPercentage;
                        item.VATPercentageDescription = Planning.DefaultCustomerVATPercentageDescription;
                        item.VATPercentageGuid = Planning.DefaultCustomerVATPercentageGuid;
                    }

                    _internalInvoiceLines.Add(item);
                    // Refreshing inside the loop recomputes totals and republishes after each
                    // line, so three lines mean three calculations. With no lines there is no
                    // refresh, and the totals stay at the zero set above.
                    RefreshInvoiceLines();
                }
            }
            catch (Exception exception)
            {
                // A failure partway through keeps the lines already added to the internal list.
                // The error is logged to Serilog and App Center with this type's full name, then a
                // localized alert is shown.
                Log.Error(exception, nameof(OnInitializing));
                var properties = new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                };
                Crashes.TrackError(exception, properties);

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        /// <summary>
        /// Totals are calculated before InvoiceLines is reassigned, so a view rebuilding from the
        /// new list already finds the updated totals.
        /// </summary>
        protected void RefreshInvoiceLines()
        {
            CalculateInvoiceTotals();

            InvoiceLines = _internalInvoiceLines.ToObservableCollection();
        }

        /// <summary>
        /// Maps the selected text back to a payment method by exact comparison with the current
        /// localized texts. The not-paid text, null and any unmatched text all give None.
        /// </summary>
        protected void OnSelectedInvoicingOptionChanged()
        {
            //Selected payment options
            if (SelectedInvoicingOption == Localizations[paidCashKey])
            {
                PaymentMethod = PaymentMethod.Cash;
            }
            else if (SelectedInvoicingOption == Localizations[paidCardKey])
            {
                PaymentMethod = PaymentMethod.Card;
            }
            else
            {
                PaymentMethod = PaymentMethod.None;
            }
        }
        
        /// <summary>
        /// Each line's values are rounded to two decimals before they are summed, and the incl-VAT
        /// amount is rounded on its own rather than taken as excl plus VAT. Example with a decimal
        /// VAT percentage of 21: amount 3 at 10.00 gives 30.00 excl, 6.30 VAT and 36.30 incl.
        /// </summary>
        protected void CalculateInvoiceTotals()
        {
            //Instantiate values
            TotalExclVat = decimal.Zero;
            TotalIncVat = decimal.Zero;
            VAT = decimal.Zero;

            if (!ShowInvoicing)
            {
                //Do not update total incl/excl vat values if invoicing is not shown
                return;
            }

            foreach (var item in _internalInvoiceLines)
            {
                var valueExclVat = item.Amount * item.PriceExclVAT;

                //Add roundings
                var vat = valueExclVat * (item.VATPercentage / 100);

                var valueInclVat = valueExclVat + vat;

                // Math.Round on decimal rounds midpoints to even. Amount 1 at 1.005 with 21% gives
                // 1.005 → 1.00 excl, 0.21105 → 0.21 VAT and 1.21605 → 1.22 incl, so the incl total
                // can differ from excl plus VAT by a cent.
                TotalExclVat += Math.Round(valueExclVat, 2);
                TotalIncVat += Math.Round(valueInclVat, 2);
                VAT += Math.Round(vat, 2);
            }

            // Decimals are formatted with the current culture and keep their own scale, so 36.30
            // prints with two decimals. With no lines, the strings read € 0 rather than € 0.00.
            TotalExclVatEuro = $"€ {TotalExclVat}";
            TotalIncVatEuro = $"€ {TotalIncVat}";
            VATEuro = $"€ {VAT}";
        }

        /// <summary>
        /// Opens the product selection page for the planning's contract and accountancy and waits
        /// for it to close. It then turns each selected Product into a new line with amount 1.
        /// Nothing changes, and no refresh runs, when the selection is null or empty.
        /// </summary>
        protected async void AddProduct()
        {
            try
            {
                //View
                var selectProductViewModel = new SelectProductWithLabelViewModel(Planning.ContractGuid, Planning.Accountancyname);
                var view = ViewFactory.CreateView<SelectProductWithLabel>(selectProductViewModel);
                await PushAsync(view);
                await WaitForClose(view, 300);


                if (selectProductViewModel.SelectedProducts is null || !selectProductViewModel.SelectedProducts.Any()) return;

                foreach (var selectedProduct in selectProductViewModel.SelectedProducts)
                {
                    // Selected entries that are not a Product are skipped.
                    if (selectedProduct is Product selectedProductToAdd)
                    {
                        // Unit and description use the translation for the customer's language
                        // when it is present and non-empty, and fall back to the product's own
                        // unit and name otherwise.
                        string translatiedUnit = selectedProductToAdd.Translations.FirstOrDefault(t => t.LanguageKey == Planning.CustomerLanguage)?.TranslationUnit;
                        if (string.IsNullOrEmpty(translatiedUnit))
                        {
                            translatiedUnit = selectedProductToAdd.Unit;
                        }

                        string translatedText = selectedProductToAdd.Translations.FirstOrDefault(t => t.LanguageKey == Planning.CustomerLanguage)?.TranslationText;
                        if (string.IsNullOrEmpty(translatedText))
                        {
                            translatedText = selectedProductToAdd.Name;
                        }

                        // ProductType is Service when the product uses contract filtering and
                        // WorkMethod otherwise. New lines carry no registration.
                        var invoiceLine = new InvoiceLineItem(new InvoiceLine()
                        {
                            PlanningGuid = Planning.ReferenceGuid,
                            ProductGuid = selectedProductToAdd.ReferenceGuid,
                            Amount = 1,
                            PriceExclVAT = selectedProductToAdd.UnitPrice,
                            VATPercentageGuid = selectedProductToAdd.VATPercentageGuid,
                            VATPercentage = selectedProductToAdd.VATPercentage,
                            VATPercentageDescription = selectedProductToAdd.VATPercentageDescription,
                            Description = translatedText,
                            Unit = translatiedUnit,
                            ProductType = selectedProductToAdd.UseContractFiltering ? ProductType.Service : ProductType.WorkMethod,
                            IsNew = true
                        }, _localizations, null);

                        // The same marker reference handled in OnInitializing is swapped for the
                        // planning's default customer VAT values. This happens before the line is
                        // added, so the totals use the real percentage.
                        if (invoiceLine.VATPercentageGuid == "999")
                        {
                            invoiceLine.VATPercentage = Planning.DefaultCustomerVATPercentage;
                            invoiceLine.VATPercentageDescription = Planning.DefaultCustomerVATPercentageDescription;
                            invoiceLine.VATPercentageGuid = Planning.DefaultCustomerVATPercentageGuid;
                        }

                        _internalInvoiceLines.Add(invoiceLine);
                    }
                }
                // One refresh after all additions, so the totals are calculated once per
                // selection.
                RefreshInvoiceLines();
            }
            catch (Exception exception)
            {
                Log.Error(exception, nameof(AddProduct));
                var properties = new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                };
                Crashes.TrackError(exception, properties);

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
        /// <summary>
        /// A non-InvoiceLineItem argument throws on the cast and ends up in the catch with the
        /// error alert. Null, and lines whose CanEdit is false, are ignored.
        /// </summary>
        protected async void ChangeProduct(object invoiceLineModel)
        {
            try
            {
                if (invoiceLineModel is null) return;
                if (!((InvoiceLineItem)invoiceLineModel).CanEdit) return;

                //View
                var changeProductViewModel = new ChangeProductViewModel(((InvoiceLineItem)invoiceLineModel).InvoiceLine, Planning.DefaultCustomerVATPercentageGuid, _showPrices);
                // The change page receives the line's underlying InvoiceLine, the default customer
                // VAT reference and the price visibility flag. The refresh after it closes
                // recalculates totals from whatever was written into the line.
                var view = ViewFactory.CreateView<ChangeProduct>(changeProductViewModel);
                await PushAsync(view);
                await WaitForClose(view, 300);

                RefreshInvoiceLines();
            }
            catch (Exception exception)
            {
                Log.Error(exception, nameof(ChangeProduct));
                var properties = new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                };
                Crashes.TrackError(exception, properties);

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
        protected async void DeleteProduct(object invoiceLineModel)
        {
            try
            {
                if (invoiceLineModel is null) return;

                // Removing a line that is not in the internal list leaves the list unchanged, but
                // totals are still recalculated and the list republished.
                _internalInvoiceLines.Remove((InvoiceLineItem)invoiceLineModel);
                RefreshInvoiceLines();
            }
            catch (Exception exception)
            {
                Log.Error(exception, nameof(DeleteProduct));
                var properties = new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                };
                Crashes.TrackError(exception, properties);

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
        /// <summary>
        /// Only recalculates and republishes. Amounts are read from the line objects themselves, so
        /// the binding must already have written the new amount before this command runs.
        /// </summary>
        protected async void AmountChanged()
        {
            try
            {
                RefreshInvoiceLines();
            }
            catch (Exception exception)
            {
                Log.Error(exception, nameof(AmountChanged));
                var properties = new Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                };
                Crashes.TrackError(exception, properties);

                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
    }
}
