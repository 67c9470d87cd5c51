/*
 * Backs the tablet planning page, which holds a planning list next to the details of the selected
 * planning. OnInitializing subscribes to "Notifications" messages, creates the list and listens to
 * its changes, sets a connection icon, and restores the saved list layout. OnDestroy undoes the
 * subscriptions and clears both view models. A selection in the list arrives as a DetailViewModel
 * change, which is mirrored into PlanningDetails. Layout toggles are written back to the
 * configuration store, and the action sheet opens only while online.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
  using System.ComponentModel;

  using Infrastructure.Shared.Helpers;

  using Unity;


  public class TabletPlanningViewModel : BasicNavigationViewModel
  {
    private readonly IStore<ConfigurationRules> _configurationStore;
    private readonly IOnlineActionService _actionService;
    private readonly INotificationMessageFactory _notificationFactory;
    private ListLayoutEnum _listLayout;
    private string _listViewSelectionIcon;
    private PlanningListViewModel _planningList;
    private PlanningDetailViewModel _planningDetails;
    private bool _showSearch;

    public TabletPlanningViewModel()
    {
      _configurationStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<ConfigurationRules>(true);
      _actionService = UnityConfig.Container.Resolve<IOnlineActionService>();
      _notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();
      ToggleViewCommand = new Command(ToggleView);
      DisplayActionSheetCommand = new Command(async () => await DisplayActionSheet());
      ToggleSearchCommand = new Command(ToggleSearch);
    }

    public ICommand ToggleViewCommand { get; }

    public ICommand ToggleSearchCommand { get; }

    public ICommand DisplayActionSheetCommand { get; }

    public string ListViewSelectionIcon
    {
      get => _listViewSelectionIcon;
      set
      {
        if (string.Equals(_listViewSelectionIcon, value)) return;
        _listViewSelectionIcon = value; OnPropertyChanged(nameof(ListViewSelectionIcon));
      }
    }

    public PlanningListViewModel PlanningList
    {
      get => _planningList;
      set
      {
        if (Equals(_planningList, value)) return;
        // SearchText reads through PlanningList, so replacing the list must also announce a new
        // SearchText.
        _planningList = value; OnPropertyChanged(nameof(SearchText)); OnPropertyChanged(nameof(PlanningList));
      }
    }

    public bool HasPlanningDetails => PlanningDetails != null;

    public PlanningDetailViewModel PlanningDetails
    {
      get => _planningDetails;
      set
      {
        if (Equals(_planningDetails, value)) return;
        _planningDetails = value; OnPropertyChanged(nameof(HasPlanningDetails)); OnPropertyChanged(nameof(PlanningDetails));
      }
    }

    public bool ShowSearch
    {
      get => _showSearch;
      set
      {
        if (_showSearch == value) return;
        _showSearch = value; OnPropertyChanged(nameof(ShowSearch));
      }
    }

    public string SearchText
    {
      // Has no backing field: the text lives in the list's Filter, so without a list it reads null
      // and a set is dropped, though a change is still announced.
      get => PlanningList?.Filter;
      set
      {
        if (string.Equals(SearchText, value)) return;
        if (PlanningList != null) PlanningList.Filter = value;
        OnPropertyChanged(nameof(SearchText));
      }
    }

    public ListLayoutEnum ListLayout
    {
      get => _listLayout;
      set
      {
        if (_listLayout == value) return;
        _listLayout = value;
        OnPropertyChanged(nameof(ListLayout));
        // Pushes the layout to the current list; a list created later only gets it when this
        // setter runs again with a different value.
        if (PlanningList != null) PlanningList.ListLayout = value;
      }
    }

    protected override async Task OnInitializing()
    {
      // Unsubscribing first prevents duplicate handlers if the page initializes more than once;
      // both handlers below receive each message.
      MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");
      MessagingCenter.Instance.Subscribe(this, "Notifications", (Action<SimpleNotificationMessage>)ShowNotification);
      MessagingCenter.Instance.Subscribe(this, "Notifications", (Action<SimpleNotificationMessage>)HandleNotification);

      Page.Title = Localizations["PlanningList_Page_Title"];
      PlanningList = new PlanningListViewModel();
      // Detached in OnDestroy so the list does not keep this view model alive.
      PlanningList.PropertyChanged += PlanningList_PropertyChanged;

      bool connected = await ConnectionHelper.IsConnected();
      ConnectionIcon = connected ? "success.png" : "SyncProblem.png";

      var configuration = await _configurationStore.Load();

      // Must run after PlanningList exists so the stored preference reaches the list.
      ListLayout = configuration.PlanningListLayoutPreference;
      ListViewSelectionIcon = ListLayout.ToIcon();
    }

    protected override void OnDestroy()
    {
      MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");
      if (PlanningList != null) PlanningList.PropertyChanged -= PlanningList_PropertyChanged;
      PlanningList = null;
      PlanningDetails = null;
    }

    private void PlanningList_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a change of the selected planning's details matters here. Notifications tied to the
      // previous planning's start or on-my-way prompt are cleared first.
      if (e.PropertyName == nameof(PlanningList.DetailViewModel))
      {
        if (NotificationMessage?.Message == "Notification_NotCloseEnough_Start")
        {
          NotificationMessage = null;
        }

        if (NotificationMessage?.Message == "Notification_Planning_OnMyWay_Question")
        {
          NotificationMessage = null;
        }

        // Moves the notification callback from the old details to the new ones, so only the
        // displayed details can post notifications here.
        PlanningDetails?.SetShowNotificationAction(null);
        PlanningDetails = PlanningList.DetailViewModel;
        PlanningDetails?.SetShowNotificationAction(ShowNotification);
      }
    }

    private void ToggleView()
    {
      ListLayout = ListLayout.Toggle();
      ListViewSelectionIcon = ListLayout.ToIcon();

      // Persists the new layout through the callback form of Load; SaveChangesAsync is not
      // awaited.
      _configurationStore.Load(configuration =>
      {
        configuration.PlanningListLayoutPreference = ListLayout;
        _configurationStore.SaveChangesAsync(configuration);
      });
    }

    private void ToggleSearch()
    {
      // Clearing the text resets the list filter each time search is opened or closed.
      SearchText = "";
      ShowSearch = !ShowSearch;

      if (ShowSearch)
      {
        // The entry is found by its name on the page so focus moves to the search box as soon as
        // it appears.
        var entry = Page.FindByName<Entry>("SearchEntry");
        entry.Focus();
      }
    }

    private async Task DisplayActionSheet()
    {
      if (!await ConnectionHelper.IsConnected())
      {
        await DisplayAlert(
          Localizations["NoConnection_Error"],
          Localizations["Plus_YouHaveToBeOnlineToUseTheseFunctions_Text"],
          null,
          Localizations["OK_Text"]);

        return;
      }

      // A new orchestrator is built for each request and given the page to show its modal on.
      var orchestrator = new PlanningActionsOrchestrator(Localizations, Page);
      await orchestrator.ShowModal();
    }


    private void ShowNotification(SimpleNotificationMessage msg)
    {
      // Only the listed subjects produce a visible notification; the factory builds it and assigns
      // NotificationMessage through the callback, and all other subjects are ignored.
      switch (msg.Subject)
      {
        case "SYNC_REGISTRATION_FINISHED":
        case "LOCATION_NOT_IN_RANGE":
        case "LOCATION_COULD_NOT_BE_DETERMINED":
        case "NO_CONNECTION":
        case "CLEAR":
        case "SMS_SENT_SUCCESSFULLY":
        case "SMS_SENT_FAILED":
        case "COMMERCIAL_QUESTION_SENT":
        case "NOCONCURRENTPLANNING_NOTIFICATION":
        case "PLANNING_SYNCED":
        case "NFC_NOTAVAILABLE":
        case "SYNC_REGISTRATION":
          _notificationFactory.CreateNotification(msg, x => NotificationMessage = x);
          break;

        default:
          break;
      }
    }
  }
}
