/*
 * Loads the HR requests for the chosen year from the online service, newest start date first, and
 * handles selecting and adding vacation requests. In the two-column layout, detail and new-request
 * view models are created in place and shown through SelectedModel, NewModel, IsAddingNew and
 * IsShowingDetails. In the other layout they are pushed as separate pages. IsRefreshing doubles as
 * a guard so a load already running blocks another, and changing Year reloads once an initial year
 * exists. Messages on the "Notifications" channel with known subjects become NotificationMessage.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class HrRequestsVacationViewModel : BasicNavigationViewModel
    {
        private readonly INotificationMessageFactory _notificationFactory;
        private readonly IOnlineActionService _onlineAction;
        private readonly AppState _appState;

        public HrRequestsVacationViewModel()
        {
            _onlineAction = UnityConfig.Container.Resolve<IOnlineActionService>();
            _notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();

            IStorageFactory storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            // Result blocks the constructor until the stored app state loads, and its Layout
            // decides every layout branch below.
            _appState = storageFactory.GetItemStore<AppState>(true).Load().Result;

            LoadHrRequestsCommand = new Command(() =>
            {
                LoadHrRequests();
                IsRefreshing = false;
            });

            AddVacationRequestCommand = new Command(AddVacationRequest);

            // The old year is still 0 here, so OnYearChanged returns without loading, and the
            // first load comes from OnAppearing.
            Year = DateTime.Now.Year;
		}

        public ICommand LoadHrRequestsCommand { get; }

        public ICommand AddVacationRequestCommand { get; }

        private int _year;

        public int Year
        {
            get => _year;
            set
            {
                if (_year == value)
                    return;

                var oldValue = _year;
                _year = value;
                var newValue = _year;

                // Called before OnPropertyChanged, so the reload starts before bindings see the
                // new year. Equal values were already excluded above.
                OnYearChanged(oldValue, newValue);

                OnPropertyChanged();
            }
        }

        private ObservableCollection<HrRequest> _hrRequests;

        public ObservableCollection<HrRequest> HrRequests
        {
            get => _hrRequests;
            set
            {
                if (Equals(_hrRequests, value))
                    return;

                _hrRequests = value;
                OnPropertyChanged();
            }
        }

        private HrRequest _selectedHRRequest;

        public HrRequest SelectedHRRequest
        {
            get => _selectedHRRequest;
            set
            {
                if (Equals(_selectedHRRequest, value))
                    return;

                _selectedHRRequest = value;
                // Selection drives navigation: the handler either fills the detail panel or pushes
                // a detail page.
                OnSelectedHRRequestChanged();
                OnPropertyChanged();
            }
        }

        protected async void OnSelectedHRRequestChanged()
		{
            // A cleared selection, as set by OnAppearing and AddVacationRequest, stops here,
            // leaving the previous SelectedModel in place.
            if (SelectedHRRequest == null)
                return;

            if (_appState.Layout == LayoutEnum.TwoColumn)
            {
                // Add mode must end first because the IsShowingDetails getter returns false while
                // adding.
                if (IsAddingNew)
                    IsAddingNew = false;

                // The detail view model shares this View and is initialized before
                // IsShowingDetails flips, so its title and dates are already set when the panel
                // shows.
                SelectedModel = SelectedHRRequest != null ? new HrRequestVacationDetailViewModel { Model = SelectedHRRequest, View = View } : null;
                if (SelectedModel != null)
                    await SelectedModel.Initialize();

                IsShowingDetails = SelectedModel != null;
            }
            else
            {
                // In the single-column layout, each selection gets a fresh detail view model on
                // its own page.
                var view = ViewFactory.CreateView<HrRequestVacationDetail>(new HrRequestVacationDetailViewModel { Model = SelectedHRRequest });
                await PushAsync(view);
            }
        }

        private HrRequestVacationDetailViewModel _selectedModel;

        public HrRequestVacationDetailViewModel SelectedModel
        {
            get => _selectedModel;
            private set
            {
                if (Equals(_selectedModel, value))
                    return;

                _selectedModel = value;
                OnPropertyChanged();
            }
        }

        private HrRequestVacationNewViewModel _newModel;

        public HrRequestVacationNewViewModel NewModel
        {
            get => _newModel;
            private set
            {
                if (Equals(_newModel, value))
                    return;

                _newModel = value;
                OnPropertyChanged();
            }
        }

        private bool _isAddingNew;

        public bool IsAddingNew
        {
            get => _isAddingNew;
            set
            {
                if (_isAddingNew == value)
                    return;

                _isAddingNew = value;
                // IsShowingDetails and HasNoData are both computed from this flag, so their
                // notifications are raised with it.
                OnPropertyChanged(nameof(IsShowingDetails));
                OnPropertyChanged(nameof(HasNoData));
                OnPropertyChanged();
            }
        }

        private bool isShowingDetails;

        public bool IsShowingDetails
        {
            // Add mode hides the detail without clearing the stored flag, so the detail reappears
            // when add mode ends.
            get => !IsAddingNew && isShowingDetails;
            set
            {
                if (isShowingDetails == value)
                    return;

                isShowingDetails = value;
                OnPropertyChanged(nameof(HasNoData));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when neither a detail nor a new form is shown, for example before anything is
        /// selected.
        /// </summary>
        public bool HasNoData => !IsShowingDetails && !IsAddingNew ;  

        private Action<object> _scrollToEnd;

        public Action<object> ScrollToEnd
        {
            get => _scrollToEnd;
            set
            {
                if (Equals(_scrollToEnd, value))
                    return;

                _scrollToEnd = value;
                OnPropertyChanged();
            }
        }

        protected override Task OnInitializing()
        {
            // Removing both subscriptions first keeps repeated initialization from registering
            // HandleNotifications twice. Only "Notifications" is subscribed again.
            MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");
            MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "BackgroundSynchronization");


			MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(this, "Notifications", HandleNotifications);

            Page.Title = Localizations["HR_Requests_Absence_Vacation_Title"];

            OnAllPropertiesChanged();
            return Task.CompletedTask;
        }

        private void HandleNotifications(SimpleNotificationMessage msg)
        {
            // Only these subjects produce a visible notification, and any other subject is
            // ignored.
            switch (msg.Subject)
            {
                case "BAD_REQUEST":
                case "NO_CONNECTION":
                case "CLEAR":
                case "HR_VARIA_REQUEST_SENT":
                    _notificationFactory.CreateNotification(msg, x => NotificationMessage = x);
                    break;
            }
        }

        protected async override Task OnAppearing()
        {
            // With the selection cleared, the reselection in LoadHrRequests falls back to the
            // newest request instead of keeping the old one.
            if (_appState.Layout == LayoutEnum.TwoColumn)
                SelectedHRRequest = null;

            LoadHrRequests();
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        private async void LoadHrRequests()
        {
            // Any call made while a load is in progress returns immediately.
            if (IsRefreshing)
                return;

            IsRefreshing = true;
            // Year is read at call time, and the result is ordered by StartDate descending so the
            // newest request comes first.
            var hrRequestEntities = await _onlineAction.GetHrRequests(Year);
            HrRequests = hrRequestEntities
                .OrderByDescending(x => x.StartDate)
                .ToObservableCollection();

            if (_appState.Layout == LayoutEnum.TwoColumn)
            {
                // Keeps the request with the same ReferenceGuid if it is still in the new list,
                // otherwise picks the first one. An empty list leaves the selection null.
                SelectedHRRequest = HrRequests?.FirstOrDefault(x => x.ReferenceGuid == SelectedHRRequest?.ReferenceGuid) ?? HrRequests?.FirstOrDefault();
            }
            IsRefreshing = false;
        }

        private async void AddVacationRequest()
        {
            // Offline, only the alert is shown, and add mode and selection stay untouched.
            if (!await ConnectionHelper.IsConnected())
            {
                await DisplayAlert(Localizations["AddVacation_NoConnection_Title"], 
                    Localizations["AddVacation_NoConnection_Message"], 
                    Localizations["AddVacation_NoConnection_Close"]);
                return;
            }

            if (_appState.Layout == LayoutEnum.TwoColumn)
            {
                // The selection handler returns on null, so the old detail stays loaded but is
                // hidden once IsAddingNew becomes true.
                SelectedHRRequest = null;
                var newRequest = new HrRequest();
                var newViewModel = new HrRequestVacationNewViewModel { NewRequest = newRequest, View = View };
                // The lambda captures this exact instance, so the completion callback validates
                // the form that was shown.
                newViewModel.OnFinished = () => OnNewRequestAdded(newViewModel);
                NewModel = newViewModel;
                await NewModel.Initialize();
                // Set only after Initialize completes, so the form appears already initialized.
                IsAddingNew = true;
            }
            else
            {
                // Add mode stays on while the pushed page is open, and the finally block clears it
                // even if pushing or waiting throws.
                IsAddingNew = true;

                try
                {
                    var newRequest = new HrRequest();
                    var viewModel = new HrRequestVacationNewViewModel { NewRequest = newRequest };
                    var view = ViewFactory.CreateView<HrRequestVacationNew>(viewModel);
                    await PushAsync(view);
                    // Waits for the pushed page to close before add mode is cleared.
                    await WaitForClose(view, 300);
                }
                finally
                {
                    IsAddingNew = false;
                }
            }
		}

        /// <summary>
        /// An invalid form keeps add mode on so the user can correct it. A valid one is added at the
        /// end of the list, selected and scrolled to.
        /// </summary>
        private Task OnNewRequestAdded(HrRequestVacationNewViewModel viewModel)
        {
            if (!viewModel.IsValid())
                return Task.CompletedTask;

            try
            {
                // Appended at the end without re-sorting, so the list is out of start-date order
                // until the next load.
                HrRequests.Add(viewModel.NewRequest);
                // Selecting the new item runs the detail handler, which in the two-column layout
                // already turns add mode off before the finally block does.
                SelectedHRRequest = HrRequests.LastOrDefault();
                if (SelectedHRRequest != null)
                {
                    ScrollToEnd?.Invoke(SelectedHRRequest);
                }
                return Task.CompletedTask;
            }
            finally
            {
                // Add mode ends even if adding or selecting throws.
                IsAddingNew = false;
            }
        }

        protected async void OnYearChanged(object before, object after)
        {
            // Returns when the previous year was 0, which is the case for the constructor's first
            // assignment, so only later year changes reload.
            if (before == after || before == null || (int)before == default(int))
                return;

            LoadHrRequests();
        }
    }
}
