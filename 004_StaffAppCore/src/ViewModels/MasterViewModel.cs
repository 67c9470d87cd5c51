/*
 * Backs the side menu of the master-detail shell. It loads app state and configuration rules
 * asynchronously and applies them on the main thread. It also keeps AppState current through
 * "AppState" messages, such as those sent by the intro skip and by logout. Each menu command
 * builds a new detail view with its own view model and installs it through DetailPage, which wraps
 * it in a NavigationPage and closes the menu. Only then is the previous page's view model
 * destroyed. Initialization opens the planning view, choosing the tablet or phone layout from
 * AppState.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Version;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class MasterViewModel : BasicViewModel
    {
        private readonly IStore<AppState> _appStateStore;
        private readonly IStore<ConfigurationRules> _configurationStore;

        string versionNumber;
        private IAppLog _appLog;

        public string VersionNumber
        {
            get => versionNumber; set
            {
                // Case-insensitive comparison: a version string differing only in letter case does
                // not update.
                if (string.Equals(versionNumber, value, System.StringComparison.OrdinalIgnoreCase)) return;
                versionNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The string converts implicitly to a file-based ImageSource, so this icon is shown until
        /// something assigns another image.
        /// </summary>
        ImageSource profileImage = "Profile_icon.png";

        public ImageSource ProfileImage
        {
            get => profileImage;
            set
            {
                if (Equals(profileImage, value)) return;
                profileImage = value;
                OnPropertyChanged();
            }
        }

        public ICommand GoToPlanningCommand { get; }
        public ICommand GoToMyHrCommand { get; }
        public ICommand GoToMyDocumentsCommand { get; }
        public ICommand GoToLogOutCommand { get; }
        public ICommand GoToSettingsCommand { get; }
        public ICommand GoToSynchronizationQueueCommand { get; }
        public ICommand SendStateCommand { get; }

        public string Username => AppState?.LastKnownLoginState.Username;
        public string CompanyName => AppState?.LastKnownLoginState.Token?.CompanyName;
        /// <summary>
        /// True only when the token's resource type is Human and the configuration does not mark a
        /// subcontractor. A missing configuration counts as not a subcontractor, and a missing
        /// AppState yields false.
        /// </summary>
        public bool AmIHuman => AppState?.LastKnownLoginState.Token?.ResourceType == ResourceTypeEnum.Human &&
                                !(Configuration?.IsSubContractor ?? false);

        AppState appState;
        public AppState AppState
        {
            get => appState; set
            {
                if (Equals(appState, value)) return;
                appState = value;
                // Username, CompanyName and AmIHuman read from AppState, so bindings to them are
                // refreshed here.
                OnPropertyChanged(nameof(Username));
                OnPropertyChanged(nameof(CompanyName));
                OnPropertyChanged(nameof(AmIHuman));
                OnPropertyChanged();
            }
        }

        ConfigurationRules configuration;
        public ConfigurationRules Configuration
        {
            get => configuration; set
            {
                if (Equals(configuration, value)) return;
                configuration = value;
                // AmIHuman also depends on the configuration, so it is refreshed on this change.
                OnPropertyChanged(nameof(AmIHuman));
                OnPropertyChanged();
            }
        }

        Page detailPage;
        public Page DetailPage
        {
            get => detailPage; set
            {
                if (Equals(detailPage, value)) return;
                detailPage = value;
                OnDetailPageChanged();
                OnPropertyChanged();
            }
        }

        public void OnDetailPageChanged()
        {
            // Only a MasterDetailPage host is updated. Each change wraps the detail in a new
            // NavigationPage and closes the menu.
            if (Page is MasterDetailPage mdp)
            {
                mdp.Detail = new NavigationPage(DetailPage);
                mdp.IsPresented = false;
            }
        }

        void GoToPlanning()
        {
            var oldPage = DetailPage;

            // TwoColumn layout gets the tablet planning view; every other layout gets the phone
            // list.
            if (AppState.Layout == LayoutEnum.TwoColumn)
            {
                DetailPage = ViewFactory.CreateView<TabletPlanning>(new TabletPlanningViewModel());
            }
            else
            {
                DetailPage = ViewFactory.CreateView<PhonePlanningList>(new PhonePlanningListViewModel());
            }

            // The old page's view model is destroyed only after the new page is installed, so the
            // detail area always holds a page.
            if (oldPage?.BindingContext is IHasDestroy destroy) destroy.Destroy();
        }

        void GoToMyHr()
        {
            var oldPage = DetailPage;

            DetailPage = ViewFactory.CreateView<MyHrRequests>(new MyHrRequestViewModel());

            if (oldPage?.BindingContext is IHasDestroy destroy) destroy.Destroy();
        }

        void GoToMyDocuments()
        {
            var oldPage = DetailPage;

            DetailPage = ViewFactory.CreateView<MyDocuments>(new MyDocumentsViewModel());

            if (oldPage?.BindingContext is IHasDestroy destroy) destroy.Destroy();
        }

        void GoToLogOut()
        {
            _appStateStore.Load(appState =>
            {
                // Logout empties the tokens and resets the initial-data flags. It also asks for
                // localizations to be refreshed on the next login.
                appState.LastKnownLoginState.AuthenticationToken = "";
                appState.LastKnownLoginState.HasInitialConfig = false;
                appState.LastKnownLoginState.HasInitialGlobalConfig = false;
                appState.LastKnownLoginState.HasInitialFeedbackItems = false;
                appState.LastKnownLoginState.HasProfilePicture = false;
                appState.LastKnownLoginState.Token = new TokenInfo();
                appState.LastKnownLoginState.MustRefreshLocalizations = true;
                // The save is not awaited; the broadcast below goes out right away with the same
                // state object.
                _appStateStore.SaveChangesAsync(appState);

                // This instance's own subscription also receives the message and sets its AppState
                // from it.
                MessagingCenter.Send(new AppStateMessage { State = appState }, "AppState");
            });
        }

        void GoToSettings()
        {
            var oldPage = DetailPage;

            DetailPage = ViewFactory.CreateView<Settings>(new SettingsViewModel());

            if (oldPage?.BindingContext is IHasDestroy destroy) destroy.Destroy();
        }

        void GoToSynchronizationQueue()
        {
            var oldPage = DetailPage;

            DetailPage = ViewFactory.CreateView<Synchronization>(new SynchronizationViewModel());

            if (oldPage?.BindingContext is IHasDestroy destroy) destroy.Destroy();
        }

        public MasterViewModel()
        {
            var appVersionNumber = UnityConfig.Container.Resolve<IAppVersionNumber>();
            var versionNumberRetrieved = appVersionNumber.Get();
            // For example, a retrieved "2.4.1" is shown as "v2.4.1".
            VersionNumber = $"v{versionNumberRetrieved}";

            _appLog = UnityConfig.Container.Resolve<IAppLog>();
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _appStateStore = storageFactory.GetItemStore<AppState>(true);
            _appStateStore.Load(appState =>
            {
                // The load callback may arrive off the UI thread, so the assignment that raises
                // property notifications is posted to the main thread.
                Device.BeginInvokeOnMainThread(() => { AppState = appState; });
            });

            _configurationStore = storageFactory.GetItemStore<ConfigurationRules>(false);
            _configurationStore.Load(configuration =>
            {
                Device.BeginInvokeOnMainThread(() => { Configuration = configuration; });
            });

            GoToPlanningCommand = new Command(GoToPlanning);
            GoToMyHrCommand = new Command(GoToMyHr);
            GoToMyDocumentsCommand = new Command(GoToMyDocuments);
            GoToLogOutCommand = new Command(GoToLogOut);
            GoToSettingsCommand = new Command(GoToSettings);
            GoToSynchronizationQueueCommand = new Command(GoToSynchronizationQueue);
            SendStateCommand = new Command(SendState);

            // Messages on the "AppState" channel replace AppState on the main thread.
            MessagingCenter.Instance.Subscribe<AppStateMessage>(this, "AppState", msg => { Device.BeginInvokeOnMainThread(() => { AppState = msg.State; }); });
        }

        private async void SendState()
        {
            // Sends the current app state to the app log with the label "SendState", then tells
            // the user with an alert.
            _appLog.SendAppState("SendState");
            await Page.DisplayAlert(Localizations["StateSync_Title"], Localizations["StateSync_Message"], Localizations["OK_Text"]);
        }

        protected override Task OnInitializing()
        {
            //Initial default navigation location 
            GoToPlanning();
            return Task.CompletedTask;
        }
    }
}
