/*
 * Collects a free-form subject and message, checks both as required, and sends them through the
 * online action service. Validation rules are attached in OnInitializing, so validating before
 * initialization checks no rules. HasEmptyMessage tracks the message text through its
 * PropertyChanged event. A successful send pops the page and posts "HR_VARIA_REQUEST_SENT" on the
 * "Notifications" channel, which the HR list view models listening there display. A false result
 * or an exception shows an alert and keeps the page open.
 */
using System.ComponentModel;
using StaffApp.Core.Helpers.Validations;
using StaffApp.Core.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Serilog;
using Xamarin.Forms;
using StaffApp.Core.Messaging;

namespace StaffApp.Core.ViewModels
{
	public class HrRequestsVariaViewModel : BasicNavigationViewModel
    {
		public ICommand SendRequestCommand { get; }

		public ICommand ValidateSubjectCommand { get; }

		public ICommand ValidateMessageCommand { get; }

		public ValidatableObject<string> Subject { get; } = new ValidatableObject<string>();

		public ValidatableObject<string> Message { get; } = new ValidatableObject<string>();

		private readonly IOnlineActionService _onlineActionService;

        public HrRequestsVariaViewModel()
        {
            _onlineActionService = UnityConfig.Container.Resolve<IOnlineActionService>();

            SendRequestCommand = new Command(SendRequest);
            ValidateSubjectCommand = new Command(() => ValidateSubject());
            ValidateMessageCommand = new Command(() => ValidateMessage());

            // HasEmptyMessage starts false and is only recomputed once Message.Value first
            // changes.
            Message.PropertyChanged += Message_PropertyChanged;
        }

        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ValidatableObject<string>.Value))
            {
                // Both null and an empty string count as empty.
                HasEmptyMessage = string.IsNullOrEmpty(Message.Value);
            }
        }

        private bool _hasEmptyMessage;

        public bool HasEmptyMessage
        {
            get => _hasEmptyMessage;
            set
            {
                if (_hasEmptyMessage == value)
                    return;
 
                _hasEmptyMessage = value;
                OnPropertyChanged();
            }
        }

        protected override Task OnInitializing()
        {
            Page.Title = Localizations["HrRequest_Varia_Title"];

            OnAllPropertiesChanged();
            // Adds one required rule to each field, and until this runs Validate has nothing to
            // check.
            AddValidations();
            return Task.CompletedTask;
        }

        private void AddValidations()
        {
            Subject.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Localizations["Validation_Required"] });
            Message.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Localizations["Validation_Required"] });
        }

        public bool ValidateSubject()
        {
            return Subject.Validate();
        }

        public bool ValidateMessage()
        {
            return Message.Validate();
        }

        public bool ValidateAll()
        {
            // The non-short-circuit & validates both fields, so each one shows its message even
            // when the subject already fails.
            return ValidateSubject() & ValidateMessage();
        }

        private async void SendRequest(object obj)
		{
            if (ValidateAll())
            {
                bool success = false;

                try
                {
                    // An exception is logged and leaves success false, so it leads to the same
                    // alert as a false result.
                    success = await _onlineActionService.SendVariaMail(Subject.Value, Message.Value);
                }
                catch (Exception e)
				{
                    Log.Error(e, nameof(SendRequest));
                }

                if (!success)
				{
                    await DisplayAlert(Localizations["HrRequest_Varia_SendMail_Title"],
                        Localizations["HrRequest_Varia_SendMail_Failed"],
                        Localizations["HrRequest_Varia_SendMail_Cancel"]);
                }

                if (success)
                {
                    // The page is popped before the message is sent, so the notification is raised
                    // on the page underneath, which is subscribed to "Notifications".
                    await Navigation.PopAsync();
                    MessagingCenter.Instance.Send(new SimpleNotificationMessage("HR_VARIA_REQUEST_SENT"), "Notifications");
                }
            }
        }
    }
}
