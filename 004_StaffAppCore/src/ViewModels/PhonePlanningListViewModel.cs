/*
 * Drives the phone planning list page. It owns a PlanningListViewModel and forwards layout and
 * search text to it, restores and persists the list layout preference in the ConfigurationRules
 * store, and shows app-wide notifications. Initialization first resets and renews the
 * "Notifications" subscriptions, then sets the title, creates the list view model, shows a
 * connection icon and loads the stored layout. Destruction unsubscribes and drops the list view
 * model. The action sheet command offers planning actions only when the device is online.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class PhonePlanningListViewModel : BasicNavigationViewModel
    {
        private readonly IStore<ConfigurationRules> _configurationStore;
        private readonly INotificationMessageFactory _notificationFactory;

        public PhonePlanningListViewModel()
        {
            // The layout preference read at initialization and the one written by ToggleView both
            // go through this store.
            _configurationStore  = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<ConfigurationRules>(true);
            _notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();

            // An async lambda wraps DisplayActionSheet because Command takes a synchronous
            // delegate.
            DisplayActionSheetCommand = new Command(async () => await DisplayActionSheet());
            ToggleViewCommand         = new Command(ToggleView);
            ToggleSearchCommand       = new Command(ToggleSearch);
        }

        public ICommand ToggleViewCommand { get; }
        public ICommand DisplayActionSheetCommand { get; }
        public ICommand ToggleSearchCommand { get; }

        private string _listViewSelectionIcon;
        public string ListViewSelectionIcon
        {
            get => _listViewSelectionIcon;
            set
            {
                if (string.Equals(_listViewSelectionIcon, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _listViewSelectionIcon = value;
                OnPropertyChanged(nameof(ListViewSelectionIcon));
            }
        }

        private PlanningListViewModel _planningListViewModel;
        public PlanningListViewModel PlanningListViewModel
        {
            get => _planningListViewModel;
            set
            {
                if (Equals(_planningListViewModel, value))
                {
                    return;
                }

                _planningListViewModel = value;
                // SearchText reads through to the list view model's Filter, so replacing the list
                // view model also changes SearchText and bindings must be told.
                OnPropertyChanged(nameof(SearchText));
                OnPropertyChanged(nameof(PlanningListViewModel));
            }
        }

        private ListLayoutEnum _listLayout;
        public ListLayoutEnum ListLayout
        {
            get => _listLayout;
            set
            {
                if (_listLayout == value)
                {
                    return;
                }

                _listLayout = value;
                OnPropertyChanged(nameof(ListLayout));

                // Forwards the layout only when a list view model exists. Initialization creates
                // it before loading the preference so that the stored layout reaches it.
                if (PlanningListViewModel != null)
                {
                    PlanningListViewModel.ListLayout = value;
                }
            }
        }

        private bool _showSearch;
        public bool ShowSearch
        {
            get => _showSearch;
            set
            {
                if (_showSearch == value)
                {
                    return;
                }

                _showSearch = value;
                OnPropertyChanged(nameof(ShowSearch));
            }
        }

        public string SearchText
        {
            // There is no backing field. Without a list view model this reads null, and setting it
            // only raises the change notification; for example, assigning an empty string compares
            // unequal to null, so the change is raised but not stored.
            get => PlanningListViewModel?.Filter;
            set
            {
                if (string.Equals(SearchText, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                if (PlanningListViewModel != null)
                {
                    PlanningListViewModel.Filter = value;
                }

                OnPropertyChanged(nameof(SearchText));
            }
        }

        protected override async Task OnInitializing()
        {
            //Clears the old Messaging Center Subscriptions (to avoid holding objects in memory)
            MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");

            //Subscribes to receive events dispatched by the entire App
            MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(this, "Notifications", ShowNotification);
            // This is a second handler under the same key, and the Unsubscribe calls with this
            // subscriber and key remove it together with ShowNotification.
            MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(this, "Notifications", HandleNotification);

            Page.Title = Localizations["PlanningList_Page_Title"];
            PlanningListViewModel = new PlanningListViewModel();

            // The connection icon reflects connectivity only at initialization time.
            bool isConnected = await ConnectionHelper.IsConnected();
            ConnectionIcon = isConnected ? "success.png" : "SyncProblem.png";

            var configuration = await _configurationStore.Load();
            // Setting ListLayout after the list view model exists lets the setter forward the
            // stored preference. The icon is then derived from the resulting layout.
            ListLayout = configuration.PlanningListLayoutPreference;
            ListViewSelectionIcon = ListLayout.ToIcon();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");
            PlanningListViewModel = null;
        }

        private void ToggleView()
        {
            // The icon is recomputed after the flip so it matches the new layout.
            ListLayout = ListLayout.Toggle();
            ListViewSelectionIcon = ListLayout.ToIcon();

            // Loads the current configuration and changes only the layout field, so the other
            // stored settings keep their loaded values when saved.
            _configurationStore.Load(configuration =>
            {
                configuration.PlanningListLayoutPreference = ListLayout;
                _configurationStore.SaveChangesAsync(configuration);
            });
        }

        private void ToggleSearch()
        {
            // Clearing the filter before toggling means that both opening and closing the search
            // leave the list unfiltered.
            SearchText = string.Empty;
            ShowSearch = !ShowSearch;
            if (ShowSearch)
            {
                // Focusing depends on the page containing an Entry named SearchEntry.
                Page.FindByName<Entry>("SearchEntry").Focus();
            }
        }

        private async System.Threading.Tasks.Task DisplayActionSheet()
        {
            // When offline, only an alert with a single OK button is shown and no planning actions
            // are offered.
            if (await ConnectionHelper.IsConnected() == false)
            {
                await DisplayAlert(Localizations["NoConnection_Error"], Localizations["Plus_YouHaveToBeOnlineToUseTheseFunctions_Text"], null, Localizations["OK_Text"]);
            }
            else
            {
                // The orchestrator receives the page's localizations and the page itself, and
                // presents its modal on that page.
                var orchestrator = new PlanningActionsOrchestrator(Localizations, Page);
                await orchestrator.ShowModal();
            }
        }

        private void ShowNotification(SimpleNotificationMessage msg)
        {
            // Only the listed subjects set NotificationMessage. Others, such as the location and
            // SMS subjects that the detail page handles, are ignored here.
            switch (msg.Subject)
            {
                case "COMMERCIAL_QUESTION_SENT":
                case "NO_CONNECTION":
                case "CLEAR":
                case "NOCONCURRENTPLANNING_NOTIFICATION":
                case "PLANNING_SYNCED":
                case "LOCATION_NO_PERMISSION":
                case "SYNC_REGISTRATION":
                case "SYNC_REGISTRATION_FINISHED":
                    _notificationFactory.CreateNotification(msg,
                        x => { NotificationMessage = x; });
                    break;
            }
        }
    }
}
