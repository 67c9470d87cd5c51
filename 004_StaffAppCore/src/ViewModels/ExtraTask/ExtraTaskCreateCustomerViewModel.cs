/*
 * Drives a page that creates a customer from the extra task flow. On initialization it resolves
 * the online action service, loads the customer category, VAT rate and accountancy option lists
 * one after another, builds a fixed list of five customer types with the first one selected, and
 * creates empty validatable input fields. Choosing a customer type shows or hides the VAT block,
 * and the same B2B/B2C test decides whether the VAT number is validated. AddCustomerCommand
 * attaches the required-field rules on first use, validates, builds a Customer from the fields and
 * selections, and posts it. On a non-empty result it pops the page; load and save failures are
 * logged, sent to App Center and shown as a generic alert.
 */
using Newtonsoft.Json;
using Refit;
using Serilog;
using StaffApp.Core.Helpers.Validations;
using StaffApp.Core.Models;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;
using StaffApp.Core.Views;
using StaffApp.Core.Helpers;

namespace StaffApp.Core.ViewModels.ExtraTask
{
    public class ExtraTaskCreateCustomerViewModel : BasicNavigationViewModel
    {
        /// <summary>
        /// Resolved from the Unity container in OnInitializing rather than in the constructor, so
        /// the Find methods and AddCustomer depend on initialization having run first; until then
        /// this field is null.
        /// </summary>
        IOnlineActionService _onlineActionService;
        #region Public Properties
        /// <summary>
        /// Picker sources, each filled by its Find method; when the service returns no items the
        /// list is replaced with a new empty list.
        /// </summary>
        private List<OptionList> customerCategoryTypeList;
        private List<OptionList> vatRateList;
        private List<CustomerTypeModel> customerTypes;
        private List<OptionList> accountancyList;
        /// <summary>
        /// Current picker selections. A Find method only preselects the first item when its list is
        /// non-empty, so a selection stays null after an empty or failed load. If one is null when
        /// AddCustomer reads its ReferenceGuid, the exception lands in that method's catch and
        /// shows the generic error alert.
        /// </summary>
        private OptionList selectedCustomerCategoryType;
        private OptionList selectedVatRate;
        private OptionList selectedAccountancy;
        private CustomerTypeModel selectedCustomerType;
        private Color buttonBackgroundColor;
        private ICommand addCustomerCommand;
        /// <summary>
        /// Becomes true after AddCustomer attaches the rules, so the rules are added on the first
        /// press only and are not stacked again on later presses.
        /// </summary>
        private bool initializedValidation;
        private bool showVatBlock;


        /// <summary>
        /// List&lt;T&gt; does not override Equals, so this check is by reference: assigning the
        /// same instance raises nothing, while a new list with identical contents still notifies
        /// the binding.
        /// </summary>
        public List<OptionList> CustomerCategoryTypeList
        {
            get => customerCategoryTypeList;
            set
            {
                if (Equals(customerCategoryTypeList, value))
                    return;
                customerCategoryTypeList = value;
                OnPropertyChanged(nameof(CustomerCategoryTypeList));
            }
        }
        public List<OptionList> VatRateList
        {
            get => vatRateList;
            set
            {
                if (Equals(vatRateList, value))
                    return;
                vatRateList = value;
                OnPropertyChanged(nameof(VatRateList));
            }
        }
        public List<CustomerTypeModel> CustomerTypes
        {
            get => customerTypes;
            set
            {
                if (Equals(customerTypes, value))
                    return;
                customerTypes = value;
                OnPropertyChanged(nameof(CustomerTypes));
            }
        }
        public List<OptionList> AccountancyList
        {
            get => accountancyList;
            set
            {
                if (Equals(accountancyList, value))
                    return;
                accountancyList = value;
                OnPropertyChanged(nameof(AccountancyList));
            }
        }
        public OptionList SelectedCustomerCategoryType
        {
            get => selectedCustomerCategoryType;
            set
            {
                if (Equals(selectedCustomerCategoryType, value))
                    return;
                selectedCustomerCategoryType = value;
                OnPropertyChanged(nameof(SelectedCustomerCategoryType));
            }
        }
        public OptionList SelectedVatRate
        {
            get => selectedVatRate;
            set
            {
                if (Equals(selectedVatRate, value))
                    return;
                selectedVatRate = value;
                OnPropertyChanged(nameof(SelectedVatRate));
            }
        }
        public OptionList SelectedAccountancy
        {
            get => selectedAccountancy;
            set
            {
                if (Equals(selectedAccountancy, value))
                    return;
                selectedAccountancy = value;
                OnPropertyChanged(nameof(SelectedAccountancy));
            }
        }
        /// <summary>
        /// The VAT visibility update runs before this property's own notification, so ShowVatBlock
        /// has already changed when the view learns of the new selection.
        /// </summary>
        public CustomerTypeModel SelectedCustomerType
        {
            get => selectedCustomerType;
            set
            {
                if (Equals(selectedCustomerType, value))
                    return;
                selectedCustomerType = value;
                OnSelectedCustomerTypeChanged();
                OnPropertyChanged(nameof(SelectedCustomerType));
            }
        }
        public Color ButtonBackgroundColor
        {
            get => this.buttonBackgroundColor;
            set
            {
                if (this.buttonBackgroundColor == value)
                    return;

                this.buttonBackgroundColor = value;
                OnPropertyChanged(nameof(this.ButtonBackgroundColor));
            }
        }
        /// <summary>
        /// Assigned once in the constructor, so the binding has a command before initialization
        /// completes.
        /// </summary>
        public ICommand AddCustomerCommand
        {
            get => addCustomerCommand;
            set
            {
                if (Equals(addCustomerCommand, value))
                    return;
                addCustomerCommand = value;
                OnPropertyChanged(nameof(AddCustomerCommand));
            }
        }
        public bool InitializedValidation
        {
            get => initializedValidation;
            set
            {
                if (this.initializedValidation == value)
                    return;

                this.initializedValidation = value;
                OnPropertyChanged(nameof(this.InitializedValidation));
            }
        }
        public bool ShowVatBlock
        {
            get => showVatBlock;
            set
            {
                if (this.showVatBlock == value)
                    return;

                this.showVatBlock = value;
                OnPropertyChanged(nameof(this.ShowVatBlock));
            }
        }


        /// <summary>
        /// Shows the VAT block only for B2B and B2C; Credit, Cash and AllCompany hide it. It
        /// matches the test in IsUsingVat, which keeps the visible VAT field and its validation in
        /// step, so changing one test without the other would either validate a hidden field or
        /// skip a visible one. It reads SelectedCustomerType without a null check and so expects a
        /// selection to be set.
        /// </summary>
        protected void OnSelectedCustomerTypeChanged()
        {
            if
                (
                    SelectedCustomerType.CustomerTypeEnum == Infrastructure.Shared.Enums.CustomerTypeEnum.B2B ||
                    SelectedCustomerType.CustomerTypeEnum == Infrastructure.Shared.Enums.CustomerTypeEnum.B2C
                )
            {
                ShowVatBlock = true;
            }
            else
            {
                ShowVatBlock = false;
            }
        }
        #endregion

        /// <summary>
        /// The command exists from construction, but AddCustomer uses the service and fields that
        /// are only created in OnInitializing.
        /// </summary>
        public ExtraTaskCreateCustomerViewModel()
        {
            AddCustomerCommand = new Command(AddCustomer);
        }

        /// <summary>
        /// The base initialization runs first, and the service is resolved before the three Find
        /// calls that use it. The lists load sequentially. Each Find method catches its own errors,
        /// so one failed list does not stop the rest, but each failure shows its own alert, which
        /// means up to three alerts in a row.
        /// </summary>
        protected async override Task OnInitializing()
        {
            await base.OnInitializing();

            Page.Title = Localizations["ExtTask_CreateCustomer_Title"];
            _onlineActionService = UnityConfig.Container.Resolve<IOnlineActionService>();

            await FindCustomerCategories();
            await FindVatRates();
            await FindAccountancies();

            List<CustomerTypeModel> types = new List<CustomerTypeModel>();
            types.Add(new CustomerTypeModel(Localizations, Infrastructure.Shared.Enums.CustomerTypeEnum.Credit));
            types.Add(new CustomerTypeModel(Localizations, Infrastructure.Shared.Enums.CustomerTypeEnum.B2B));
            types.Add(new CustomerTypeModel(Localizations, Infrastructure.Shared.Enums.CustomerTypeEnum.B2C));
            types.Add(new CustomerTypeModel(Localizations, Infrastructure.Shared.Enums.CustomerTypeEnum.Cash));
            types.Add(new CustomerTypeModel(Localizations, Infrastructure.Shared.Enums.CustomerTypeEnum.AllCompany));
            CustomerTypes = types;
            // CustomerTypes is in the order Credit, B2B, B2C, Cash, AllCompany, so Credit is
            // preselected. Through the setter, this hides the VAT block.
            SelectedCustomerType = CustomerTypes.FirstOrDefault();

            ShowVatBlock = false;

            // The fields start without rules; the rules are attached on the first AddCustomer
            // press, so no field reports an error before the user tries to save. Assigning through
            // the setters also notifies the matching validate-command properties.
            CustomerName = new ValidatableObject<string>();
            StreetName = new ValidatableObject<string>();
            StreetNumber = new ValidatableObject<string>();
            City = new ValidatableObject<string>();
            PostalCode = new ValidatableObject<string>();
            Phone = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            VatNumber = new ValidatableObject<string>();

        }
        /// <summary>
        /// Requests the "CustomerCategory" list with an empty second argument. On a non-empty
        /// result it binds the list and preselects its first item. On an empty result it binds an
        /// empty list and leaves the selection as it was, which is null on first load. If the
        /// service returns null, LINQ Any throws ArgumentNullException, and the catch handles it
        /// like any other load error.
        /// </summary>
        public async Task FindCustomerCategories()
        {
            try
            {
                List<OptionList> result = await _onlineActionService.GetList("CustomerCategory", "");

                if (result.Any())
                {
                    CustomerCategoryTypeList = result;
                    SelectedCustomerCategoryType = CustomerCategoryTypeList.FirstOrDefault();
                }
                else
                {
                    CustomerCategoryTypeList = new List<OptionList>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "FindCustomerCategories");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Type", GetType().FullName } });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
        /// <summary>
        /// Same flow as FindCustomerCategories, for the "VATCategory" list and the SelectedVatRate
        /// selection.
        /// </summary>
        public async Task FindVatRates()
        {
            try
            {
                List<OptionList> result = await _onlineActionService.GetList("VATCategory", "");

                if (result.Any())
                {
                    VatRateList = result;
                    SelectedVatRate = VatRateList.FirstOrDefault();
                }
                else
                {
                    VatRateList = new List<OptionList>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "FindVatRates");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Type", GetType().FullName } });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }
        /// <summary>
        /// Same flow as FindCustomerCategories, for the "Accountancy" list and the
        /// SelectedAccountancy selection.
        /// </summary>
        public async Task FindAccountancies()
        {
            try
            {
                List<OptionList> result = await _onlineActionService.GetList("Accountancy", "");

                if (result.Any())
                {
                    AccountancyList = result;
                    SelectedAccountancy = AccountancyList.FirstOrDefault();
                }
                else
                {
                    AccountancyList = new List<OptionList>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "FindAccountancies");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Type", GetType().FullName } });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        /// <summary>
        /// The method is async void because it is a Command handler and nothing awaits it, so an
        /// exception escaping it would not return to a caller. The try block covers everything
        /// after the rule setup. AddValidations itself runs outside the try.
        /// </summary>
        protected async void AddCustomer()
        {
            if (!InitializedValidation)
            {
                AddValidations();
                InitializedValidation = true;
            }

            try
            {
                // When validation fails, nothing else happens here: no request is sent and
                // IsLoading is left untouched, so only the field messages report the problem.
                if (ValidateAll())
                {
                    IsLoading = true;
                    // VATNumber and VATRateGuid are sent for every customer type, including those
                    // whose VAT block is hidden. In that case VatNumber carries whatever was last
                    // typed, possibly null.
                    Customer customer = new Customer()
                    {
                        CustomerName = CustomerName.Value,
                        StreetName = StreetName.Value,
                        StreetNumber = StreetNumber.Value,
                        City = City.Value,
                        PostalCode = PostalCode.Value,
                        Phone = Phone.Value,
                        Email = Email.Value,
                        VATNumber = VatNumber.Value,
                        AccountancyGuid = SelectedAccountancy.ReferenceGuid,
                        CompanyType = SelectedCustomerType.CustomerTypeEnum,
                        CustomerCategoryGuid = SelectedCustomerCategoryType.ReferenceGuid,
                        VATRateGuid = SelectedVatRate.ReferenceGuid
                    };

                    // A non-empty result counts as success and returns to the previous page. A
                    // null or empty result keeps the user on this page with the input intact, so
                    // they can retry.
                    string result = await _onlineActionService.AddCustomer(customer);
                    // The flag is cleared before either branch, and the catch clears it too, so a
                    // failed save does not leave the loading state on.
                    IsLoading = false;
                    if (!String.IsNullOrEmpty(result))
                    {
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert(Localizations["Error_Title"], Localizations["ExtraTask_ErrorAddingCustomer"], Localizations["OK_Text"]);
                    }
                }                
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Log.Error(ex, "AddCustomer");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Type", GetType().FullName } });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        #region Validations
        /// <summary>
        /// Backing fields for the form inputs; they are created in OnInitializing, and
        /// AddValidations attaches rules to all of them except phone and email.
        /// </summary>
        private ValidatableObject<string> customerName;
        private ValidatableObject<string> streetName;
        private ValidatableObject<string> streetNumber;
        private ValidatableObject<string> city;
        private ValidatableObject<string> postalCode;
        private ValidatableObject<string> phone;
        private ValidatableObject<string> email;
        private ValidatableObject<string> vatNumber;

        /// <summary>
        /// The validate-command property returns a new Command on every read, so raising its change
        /// here makes the view fetch a command bound to the new field instance.
        /// </summary>
        public ValidatableObject<string> CustomerName
        {
            get => customerName;
            set
            {
                if (Equals(customerName, value))
                    return;
                customerName = value;

                OnPropertyChanged(nameof(this.ValidateCustomerNameCommand));
                OnPropertyChanged(nameof(this.CustomerName));
            }
        }
        public ValidatableObject<string> StreetName
        {
            get => streetName;
            set
            {
                if (Equals(streetName, value))
                    return;
                streetName = value;

                OnPropertyChanged(nameof(this.ValidateStreetNameCommand));
                OnPropertyChanged(nameof(this.StreetName));
            }
        }
        public ValidatableObject<string> StreetNumber
        {
            get => streetNumber;
            set
            {
                if (Equals(streetNumber, value))
                    return;
                streetNumber = value;

                OnPropertyChanged(nameof(this.ValidateStreetNumberCommand));
                OnPropertyChanged(nameof(this.StreetNumber));
            }
        }
        public ValidatableObject<string> City
        {
            get => city;
            set
            {
                if (Equals(city, value))
                    return;
                city = value;

                OnPropertyChanged(nameof(this.ValidateCityCommand));
                OnPropertyChanged(nameof(this.City));
            }
        }
        public ValidatableObject<string> PostalCode
        {
            get => postalCode;
            set
            {
                if (Equals(postalCode, value))
                    return;
                postalCode = value;

                OnPropertyChanged(nameof(this.ValidatePostalCodeCommand));
                OnPropertyChanged(nameof(this.PostalCode));
            }
        }
        /// <summary>
        /// Phone and Email get no rules in AddValidations and are not checked in ValidateAll. They
        /// are therefore optional and sent exactly as typed. They also have no validate command to
        /// notify.
        /// </summary>
        public ValidatableObject<string> Phone
        {
            get => phone;
            set
            {
                if (Equals(phone, value))
                    return;
                phone = value;
                OnPropertyChanged(nameof(this.Phone));
            }
        }
        public ValidatableObject<string> Email
        {
            get => email;
            set
            {
                if (Equals(email, value))
                    return;
                email = value;
                OnPropertyChanged(nameof(this.Email));
            }
        }
        public ValidatableObject<string> VatNumber
        {
            get => vatNumber;
            set
            {
                if (Equals(vatNumber, value))
                    return;
                vatNumber = value;

                OnPropertyChanged(nameof(this.ValidateVatNumberCommand));
                OnPropertyChanged(nameof(this.VatNumber));
            }
        }


        /// <summary>
        /// Adds one IsNotNullOrEmptyRule with a localized message to each required field. Running
        /// it twice would stack duplicate rules, which the InitializedValidation flag prevents. The
        /// VatNumber rule is always attached, but ValidateAll only evaluates it when IsUsingVat is
        /// true.
        /// </summary>
        private void AddValidations()
        {
            CustomerName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Localizations["Validation_CustomerName_Required"]
            });
            StreetName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Localizations["Validation_StreetName_Required"]
            });
            StreetNumber.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Localizations["Validation_StreetNumber_Required"]
            });
            City.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Localizations["Validation_City_Required"]
            });
            PostalCode.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Localizations["Validation_PostalCode_Required"]
            });
            VatNumber.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Localizations["Validation_VatNumber_Required"]
            });

        }

        /// <summary>
        /// Per-field validation for the view to trigger; the bool result of Validate is discarded
        /// here and only matters when ValidateAll calls the private method.
        /// </summary>
        public ICommand ValidateCustomerNameCommand => new Command(() => ValidateCustomerName());
        private bool ValidateCustomerName()
        {
            return CustomerName.Validate();
        }

        public ICommand ValidateStreetNameCommand => new Command(() => ValidateStreetName());
        private bool ValidateStreetName()
        {
            return StreetName.Validate();
        }

        public ICommand ValidateStreetNumberCommand => new Command(() => ValidateStreetNumber());
        private bool ValidateStreetNumber()
        {
            return StreetNumber.Validate();
        }

        public ICommand ValidateCityCommand => new Command(() => ValidateCity());
        private bool ValidateCity()
        {
            return City.Validate();
        }

        public ICommand ValidatePostalCodeCommand => new Command(() => ValidatePostalCode());
        private bool ValidatePostalCode()
        {
            return PostalCode.Validate();
        }

        public ICommand ValidateVatNumberCommand => new Command(() => ValidateVatNumber());
        private bool ValidateVatNumber()
        {
            return VatNumber.Validate();
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so a pass stops at the first failing field. For
        /// example, with CustomerName empty, ValidateCustomerName returns false and StreetName
        /// through PostalCode are not validated in that pass. The same applies to the VAT step,
        /// which is skipped when result is already false.
        /// </summary>
        private bool ValidateAll()
        {
            bool result =
                ValidateCustomerName() &&
                ValidateStreetName() &&
                ValidateStreetNumber() &&
                ValidateCity() &&
                ValidatePostalCode();

            // The VAT number counts only for B2B and B2C, the same types for which
            // OnSelectedCustomerTypeChanged shows the VAT block.
            if(IsUsingVat())
            {
                result = result &&
                    ValidateVatNumber();
            }

            return result;
        }

        /// <summary>
        /// Uses the same B2B/B2C test as OnSelectedCustomerTypeChanged and likewise expects
        /// SelectedCustomerType to be non-null.
        /// </summary>
        public bool IsUsingVat()
        {
            return SelectedCustomerType.CustomerTypeEnum == Infrastructure.Shared.Enums.CustomerTypeEnum.B2B ||
                SelectedCustomerType.CustomerTypeEnum == Infrastructure.Shared.Enums.CustomerTypeEnum.B2C;
        }
        #endregion

    }
}
