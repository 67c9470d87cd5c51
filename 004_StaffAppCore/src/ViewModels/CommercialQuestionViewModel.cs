/*
 * Collects a customer's name, phone, email, task description and requested date, validates the
 * three contact fields and sends them as a CommercialQuestion through the online action service.
 * OnInitializing clears the form and sets the date to this time tomorrow. Validation rules are
 * attached on the first send, and the SendCommercialQuestion command runs
 * SendCommercialQuestionInternal. A successful send sets IsSuccess and pops the page; a false
 * result or an exception becomes a localized error in NotificationMessage. The per-field validate
 * commands let the view check one field at a time.
 */
using Infrastructure.Shared.Exceptions.Api;
using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Validations;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using System;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class CommercialQuestionViewModel : BasicNavigationViewModel
    {
        /// <summary>
        /// Each field object is created once in the constructor and kept for the view model's life;
        /// OnInitializing only resets their values, so bindings keep the same objects.
        /// </summary>
        private ValidatableObject<string> customerName;
        private ValidatableObject<string> customerPhone;
        private ValidatableObject<string> customerEmail;
        private ValidatableObject<string> taskDescription;
        private DateTime requestedExecutionDate;

        /// <summary>
        /// Tells SendCommercialQuestionInternal whether AddValidations has already run;
        /// OnInitializing sets it back to false.
        /// </summary>
        private bool initialized;
        private readonly IOnlineActionService commercialQuestionService;

        /// <summary>
        /// Set only after the service reports success and reset to false by OnInitializing; no
        /// change notification is raised for it.
        /// </summary>
        private bool isSuccess;
        public bool IsSuccess => isSuccess;

        //Fields
        public ValidatableObject<string> CustomerName
        {
            get => customerName;
            set
            {
                if (Equals(customerName, value))
                {
                    return;
                }

                customerName = value;
                // The command is announced too, because each read of ValidateCustomerNameCommand
                // builds a new Command and a binding has to read it again.
                OnPropertyChanged(nameof(ValidateCustomerNameCommand));
                OnPropertyChanged(nameof(CustomerName));
            }
        }

        public ValidatableObject<string> CustomerPhone
        {
            get => customerPhone;
            set
            {
                if (Equals(customerPhone, value))
                {
                    return;
                }

                customerPhone = value;
                OnPropertyChanged(nameof(ValidateCustomerPhoneCommand));
                OnPropertyChanged(nameof(CustomerPhone));
            }
        }

        public ValidatableObject<string> CustomerEmail
        {
            get => customerEmail;
            set
            {
                if (Equals(customerEmail, value))
                {
                    return;
                }

                customerEmail = value;
                OnPropertyChanged(nameof(ValidateCustomerEmailCommand));
                OnPropertyChanged(nameof(CustomerEmail));
            }
        }

        public ValidatableObject<string> TaskDescription
        {
            get => taskDescription;
            set
            {
                if (Equals(taskDescription, value))
                {
                    return;
                }

                taskDescription = value;
                OnPropertyChanged(nameof(TaskDescription));
            }
        }

        public DateTime RequestedExecutionDate
        {
            get => requestedExecutionDate;
            set
            {
                // DateTime.Equals compares ticks only, so two values with the same ticks but a
                // different Kind count as equal and raise no notification.
                if (DateTime.Equals(requestedExecutionDate, value))
                {
                    return;
                }

                requestedExecutionDate = value;
                OnPropertyChanged(nameof(RequestedExecutionDate));
            }
        }

        public CommercialQuestionViewModel()
        {
            // Resolved from the Unity container at construction, so the container must be
            // configured before this view model is created.
            commercialQuestionService =
                UnityConfig.Container.Resolve<IOnlineActionService>();

            customerName = new ValidatableObject<string>();
            customerEmail = new ValidatableObject<string>();
            customerPhone = new ValidatableObject<string>();
            taskDescription = new ValidatableObject<string>();
        }

        protected override async System.Threading.Tasks.Task OnInitializing()
        {
            await base.OnInitializing();
            isSuccess = false;

            CustomerName.Value = "";
            CustomerEmail.Value = "";
            CustomerPhone.Value = "";
            // Today plus one day, keeping the current time of day; opened at 14:30 on a Monday,
            // the default is Tuesday 14:30.
            var minimalDateNextMonth = DateTime.Now.AddDays(1);
            RequestedExecutionDate = minimalDateNextMonth;
            taskDescription.Value = "";

            // Clears the flag that SendCommercialQuestionInternal checks before attaching
            // validation rules on its next call.
            initialized = false;

            // The values were set on the existing objects, so these notifications make the view
            // read each field again.
            OnPropertyChanged(nameof(CustomerName));
            OnPropertyChanged(nameof(CustomerEmail));
            OnPropertyChanged(nameof(CustomerPhone));
            OnPropertyChanged(nameof(RequestedExecutionDate));
            OnPropertyChanged(nameof(TaskDescription));

            Page.Title = Localizations["CommercialQuestion_Title"];
        }

        /// <summary>
        /// Name must be non-empty; phone and email must be non-empty and also pass the phone or
        /// email format rule. The task description and the date get no rules.
        /// </summary>
        private void AddValidations()
        {
            customerName.Validations.Add(new IsNotNullOrEmptyRule<string>
            { ValidationMessage = Localizations["Validation_Required"] });

            customerPhone.Validations.Add(new IsNotNullOrEmptyRule<string>
            { ValidationMessage = Localizations["Validation_Required"] });
            customerPhone.Validations.Add(new IsValidPhoneNumberRule<string>
            { ValidationMessage = Localizations["Validation_InvalidPhoneNumber"] });

            customerEmail.Validations.Add(new IsNotNullOrEmptyRule<string>
            { ValidationMessage = Localizations["Validation_Required"] });
            customerEmail.Validations.Add(new IsValidEmailRule<string>
            { ValidationMessage = Localizations["Validation_InvalidEmail"] });
        }

        public ICommand ValidateCustomerNameCommand => new Command(() =>
        {
            ValidateCustomerName();
        });

        private bool ValidateCustomerName()
        {
            return customerName.Validate();
        }

        public ICommand ValidateCustomerPhoneCommand => new Command(() =>
        {
            ValidateCustomerPhone();
        });

        private bool ValidateCustomerPhone()
        {
            return customerPhone.Validate();
        }

        public ICommand ValidateCustomerEmailCommand => new Command(() =>
        {
            ValidateCustomerEmail();
        });

        private bool ValidateCustomerEmail()
        {
            return customerEmail.Validate();
        }

        private bool AllValid()
        {
            // The && chain stops at the first failing field, so with an invalid name the email and
            // phone are not checked and keep their previous validation state.
            return ValidateCustomerName() && ValidateCustomerEmail() && ValidateCustomerPhone();
        }

        public async System.Threading.Tasks.Task SendCommercialQuestionInternal()
        {
            // Clears any earlier error before a new attempt, so a failed validation leaves no
            // notification showing.
            NotificationMessage = null;
            if (!initialized)
            {
                // Rules are attached here, not in the constructor, so until the first send the
                // field objects hold no rules from this class.
                AddValidations();
                initialized = true;
            }

            // Stays empty on validation failure and on success, so only the error paths below
            // reach SetNotification.
            var errorMessage = "";

            try
            {
                var validationSucces = AllValid();
                if (!validationSucces)
                {
                    IsLoading = false;
                    return;
                }

                // Loading is switched on only after validation passes, and each exit path below
                // switches it off again.
                IsLoading = true;

                var commercialQuestion = new CommercialQuestion
                {
                    CustomerPhone = customerPhone.Value,
                    CustomerName = customerName.Value,
                    TaskDescription = taskDescription.Value,
                    RequestedExecutionDate = requestedExecutionDate,
                    CustomerEmail = customerEmail.Value
                };

                // Awaited inside the try, so exceptions from the call reach the catch below
                // instead of leaving the command.
                var success = await commercialQuestionService.SendCommercialQuestion(commercialQuestion);

                if (success)
                {
                    IsLoading = false;
                    isSuccess = true;
                    // IsSuccess is set before popping, so code reading it after the page closes
                    // sees true.
                    await Navigation.PopAsync();
                }
                else
                {
                    // A false result from the service is treated as an unknown API error.
                    IsLoading = false;
                    errorMessage = Localizations["Exception_Api_UnknownError"];
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Warning(e, "SendCommercialQuestionInternal");
                IsLoading = false;
                // Generic text used for any exception; the checks below replace it for API
                // exceptions.
                errorMessage = Localizations["Exception_Error"];
                //-- Api Connect problem? --//
                if (e is ApiException)
                {
                    //-- Not logged in or Invalid login --//
                    if (e is ApiAuthenticationException)
                    {
                        // The authentication text is reached only for exceptions that are also
                        // ApiException, because it is tested inside that branch.
                        errorMessage = Localizations["Exception_Api_Unauthorized"];
                    }
                    else
                    {
                        errorMessage = Localizations["Exception_Api_CommunicationError"];
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                SetNotification(errorMessage);
            }
        }

        private ICommand sendCommercialQuestionCommand;
        /// <summary>
        /// Created on first read and cached, so the view binds to one command instance.
        /// </summary>
        public ICommand SendCommercialQuestion => sendCommercialQuestionCommand ?? (sendCommercialQuestionCommand =
                     new Command(async () => await SendCommercialQuestionInternal()));

        /// <summary>
        /// Empty or whitespace text clears the notification; otherwise an Error-severity message is
        /// shown. Here it is called only with a non-empty message.
        /// </summary>
        private void SetNotification(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                NotificationMessage = null;
            }
            else
            {
                NotificationMessage = new Infrastructure.Shared.Helpers.NotificationMessage
                {
                    Message = errorMessage,
                    Severity = Infrastructure.Shared.Enums.NotificationSeverity.Error,
                };
            }
        }
    }
}
