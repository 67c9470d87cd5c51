/*
 * Drives the login form. It has three required fields: username, password and hostname. It fills
 * username and hostname from the last stored login state and shows notifications and progress
 * text. Authenticate validates the fields, asks before discarding another user's data, and stores
 * the new username and hostname. It then hands the password to the login process through a
 * "LoginSynchronization" message. Progress updates and login results come back on the same channel
 * as SynchronizationMessage and LoginStateMessage, and each handler marshals its updates onto the
 * UI thread.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Helpers.Validations;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class LoginViewModel : BasicViewModel
    {
        private readonly IStore<AppState> _appStateStore;
        private readonly IStorageFactory _storageFactory;

        public ValidatableObject<string> Username { get; }
        public ValidatableObject<string> Password { get; }
        public ValidatableObject<string> Hostname { get; }

        NotificationMessage notificationMessage;
        public NotificationMessage NotificationMessage
        {
            get => notificationMessage; set
            {
                if (Equals(notificationMessage, value)) return;
                notificationMessage = value;
                // ShowNotification is derived from this property, so it is notified together with
                // the property itself.
                OnPropertyChanged(nameof(ShowNotification));
                OnPropertyChanged();
            }
        }

        public bool ShowNotification => NotificationMessage != null;

        string progressMessage;
        public string ProgressMessage
        {
            get => progressMessage; set
            {
                // Case-insensitive comparison: a new message that differs only in casing is
                // ignored.
                if (string.Equals(progressMessage, value, System.StringComparison.OrdinalIgnoreCase)) return;
                progressMessage = value;
                OnPropertyChanged();
            }
        }

        public ICommand AuthenticateCommand { get; }

        string loginMoreInfoText;
        public string LoginMoreInfoText
        {
            get => loginMoreInfoText; protected set
            {
                if (string.Equals(loginMoreInfoText, value, System.StringComparison.OrdinalIgnoreCase)) return;
                loginMoreInfoText = value;
                OnPropertyChanged();
            }
        }

        public LoginViewModel()
        {
            Username = new ValidatableObject<string>();
            Password = new ValidatableObject<string>();
            Hostname = new ValidatableObject<string>();
            AuthenticateCommand = new Command(Authenticate);

            _storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _appStateStore = _storageFactory.GetItemStore<AppState>(true);

            // Both subscriptions use the "LoginSynchronization" channel that Authenticate sends
            // on, and they are told apart by message type.
            MessagingCenter.Instance.Subscribe<SynchronizationMessage>(this, "LoginSynchronization",
                OnSynchronizationMessageReceived);

            MessagingCenter.Instance.Subscribe<LoginStateMessage>(this, "LoginSynchronization",
                OnLoginStateMessageReceived);
        }

        protected override Task OnInitializing()
        {
            // The load callback runs independently of this method, which returns immediately. The
            // fields are filled on the main thread whenever the stored state arrives.
            _appStateStore.Load(appState =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Username.Value = appState.LastKnownLoginState.Username;
                    Hostname.Value = appState.LastKnownLoginState.Hostname;
                });
            });

            LoginMoreInfoText = Localizations["Login_GoToOurWebsite_Text"] + " " +
                                 Localizations["Login_ForMoreInformationAboutOurSolutions_Text"];

            // Validation rules depend on Localizations, so they are added here rather than in the
            // constructor.
            AddValidations();

            return Task.CompletedTask;
        }

        void OnLoginStateMessageReceived(LoginStateMessage msg)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // On success only the loading state is cleared. Any navigation after login is not
                // handled here.
                if (msg.IsSuccess)
                {
                    IsLoading = false;
                    return;
                }

                IsLoading = false;
                // A failed login is shown as an error notification carrying the message text and
                // parameters from the login process.
                NotificationMessage = new NotificationMessage
                {
                    ActionMessage = "",
                    Image = "",
                    Message = msg.Message,
                    Severity = NotificationSeverity.Error,
                    TappedAction = null,
                    MessageParameters = msg.MessageParameters
                };
            });
        }

        void OnSynchronizationMessageReceived(SynchronizationMessage msg)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Both parts are localization lookups. The second key is the state's type name and
                // value joined by an underscore. For example, a state of type SyncStep with value
                // Done looks up "SyncStep_Done".
                ProgressMessage = $"{Localizations[msg.Subject]}: " +
                                  $"{Localizations[$"{msg.State.GetType().Name}_{msg.State}"]}";
            });
        }

        void AddValidations()
        {
            // Each list is cleared first, so running initialization again does not stack duplicate
            // rules.
            Username.Validations.Clear();
            Username.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Localizations["Validation_Required"] });

            Password.Validations.Clear();
            Password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Localizations["Validation_Required"] });

            Hostname.Validations.Clear();
            Hostname.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Localizations["Validation_Required"] });
        }

        public ICommand ValidateUsernameCommand => new Command(() => { ValidateUsername(); });

        bool ValidateUsername()
        {
            return Username.Validate();
        }

        public ICommand ValidatePasswordCommand => new Command(() => { ValidatePassword(); });

        bool ValidatePassword()
        {
            return Password.Validate();
        }

        public ICommand ValidateHostnameCommand => new Command(() => { ValidateHostname(); });

        bool ValidateHostname()
        {
            return Hostname.Validate();
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so once username fails, password and hostname are not
        /// validated and their messages are not refreshed on this attempt.
        /// </summary>
        bool AllValid() => ValidateUsername() && ValidatePassword() && ValidateHostname();

        protected async void Authenticate()
        {
            if (!AllValid())
            {
                NotificationMessage = new NotificationMessage
                {
                    ActionMessage = "",
                    Image = "",
                    Message = "Validation_FormError_NotAllValid",
                    Severity = NotificationSeverity.Error,
                    TappedAction = null
                };
                return;
            }

            // Clears any earlier error before the login continues.
            NotificationMessage = null;

            var appState = await _appStateStore.Load();

            // MustClearUserDate compares the stored login with the entered username and hostname
            // to decide whether the previous user's data must be discarded.
            if (appState.LastKnownLoginState.MustClearUserDate(Username.Value, Hostname.Value))
            {
                // With no page to show the prompt on, the data is cleared without asking.
                if (Page != null)
                {
                    var result =
                        await Page.DisplayAlert(Localizations["Login_UserSwitch_Title"],
                            Localizations["Login_UserSwitch_Message"],
                            Localizations["Login_UserSwitch_Ok"], Localizations["Login_UserSwitch_Cancel"]);

                    // Cancelling stops the whole login, and nothing is saved or sent.
                    if (!result)
                        return;
                }

                ClearUserData(appState);
            }

            appState.LastKnownLoginState.Username = Username.Value;
            // Only the hostname is trimmed; the username is stored exactly as typed.
            appState.LastKnownLoginState.Hostname = Hostname.Value.Trim();

            // Not awaited: the save and the message below proceed together. The cleared data from
            // ClearUserData is persisted by this same save.
            _appStateStore.SaveChangesAsync(appState);

            // The password is not written to app state and only travels inside this message.
            MessagingCenter.Instance.Send(new LoginSynchronizationMessage(Password.Value), "LoginSynchronization");
        }

        /// <summary>
        /// Resets the tokens and the "has initial ..." flags on the passed state object without
        /// saving it. The caller saves it afterwards. It then deletes the local stores of
        /// configuration, planning, resources, HR data, registrations and feedback.
        /// </summary>
        private void ClearUserData(AppState appState)
        {
            appState.LastKnownLoginState.Token = null;
            appState.LastKnownLoginState.AuthenticationToken = null;
            appState.LastKnownLoginState.HasInitialConfig = false;
            appState.LastKnownLoginState.HasInitialGlobalConfig = false;
            appState.LastKnownLoginState.HasInitialFeedbackItems = false;
            appState.LastKnownLoginState.HasProfilePicture = false;

            appState.LastKnownVersionState.HasInitialConfig = false;
            appState.LastKnownVersionState.HasInitialGlobalConfig = false;
            appState.LastKnownVersionState.HasInitialFeedbackItems = false;

            appState.LastDayState.HasInitialConfig = false;
            appState.LastDayState.HasInitialGlobalConfig = false;
            appState.LastDayState.HasInitialFeedbackItems = false;
            appState.LastDayState.HasProfilePicture = false;
            appState.LastDayState.HasResources = false;

            _storageFactory.DeleteItemStore<ConfigurationRules>();
            _storageFactory.DeleteListStore<Planning>();
            _storageFactory.DeleteListStore<Resource>();
            _storageFactory.DeleteListStore<HrDocument>();
            _storageFactory.DeleteListStore<HrRequest>();
            _storageFactory.DeleteListStore<ExecutionRegistration>();
            _storageFactory.DeleteListStore<FeedbackItem>();
            _storageFactory.DeleteListStore<GlobalConfiguration>();
        }

        protected override void OnDestroy()
        {
            // Removes the progress-message subscription added in the constructor.
            MessagingCenter.Unsubscribe<SynchronizationMessage>(this, "LoginSynchronization");
        }
    }
}
