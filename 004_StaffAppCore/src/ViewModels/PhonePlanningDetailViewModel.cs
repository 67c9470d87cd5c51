/*
 * Wraps an existing planning detail view model for the phone page, exposes it as Details with its
 * location name as the title, and routes notifications into NotificationMessage. Notifications
 * arrive by two paths. The wrapped view model calls the handler handed to it in the constructor,
 * and the app-wide "Notifications" channel is subscribed only between appearing and disappearing.
 * Destroying the page detaches the handler and clears Details.
 */
namespace StaffApp.Core.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using StaffApp.Core.Helpers;
    using StaffApp.Core.Messaging;
    using StaffApp.Core.Services;

    using Unity;
    using Xamarin.Forms;

    public class PhonePlanningDetailViewModel : BasicNavigationViewModel
    {
        private readonly PlanningDetailViewModel       _details;
        private readonly IOnlineActionService          _actionService;
        private readonly INotificationMessageFactory   _notificationFactory;

        /// <summary>
        /// The details view model must not be null. The services come from the shared Unity
        /// container, so that container must be configured before this page model is built.
        /// </summary>
        public PhonePlanningDetailViewModel(PlanningDetailViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            _actionService       = UnityConfig.Container.Resolve<IOnlineActionService>();
            _notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();

            _details = viewModel;
            // Gives the wrapped view model this page's handler so it can raise notifications
            // directly, and OnDestroy passes null to undo this.
            _details.SetShowNotificationAction(OnShowNotification);
        }

        protected override Task OnInitializing()
        {
            // Details is filled here rather than in the constructor, so bindings only see the
            // wrapped view model once initialization runs.
            Details       = _details;
            PlanningTitle = _details.LocationName;
            
            return Task.CompletedTask;
        }
        
        protected override Task OnAppearing()
        {
            // Subscribing only while visible keeps a hidden page from reacting to app-wide
            // notifications, and OnDisappearing removes the subscription under the same key.
            MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(this, "Notifications", OnShowNotification);
            return Task.CompletedTask;
        }

        protected override Task OnDisappearing()
        {
            MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");
            return Task.CompletedTask;
        }

        protected override void OnDestroy()
        {
            // Drops the wrapped view model's reference to this page's handler so it no longer
            // calls into this page after destruction.
            _details.SetShowNotificationAction(null);
            Details = null;
        }

        private PlanningDetailViewModel _currentDetails;
        public PlanningDetailViewModel Details
        {
            get => _currentDetails;
            private set
            {
                if (Equals(_currentDetails, value))
                {
                    return;
                }

                _currentDetails = value;
                OnPropertyChanged(nameof(Details));
            }
        }

        private string _planningTitle;
        public string PlanningTitle
        {
            get => _planningTitle;
            set
            {
                // A culture-invariant comparison means assigning an equal title raises no
                // PropertyChanged.
                if (string.Equals(_planningTitle, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _planningTitle = value;
                OnPropertyChanged(nameof(PlanningTitle));
            }
        }

        private void OnShowNotification(SimpleNotificationMessage msg)
        {
            // Only the listed subjects produce a visible notification, and any other subject is
            // ignored. The factory builds the message and returns it through the callback, which
            // sets NotificationMessage.
            switch (msg.Subject)
            {
                case "LOCATION_NOT_IN_RANGE":
                case "LOCATION_COULD_NOT_BE_DETERMINED":
                case "NO_CONNECTION":
                case "CLEAR":
                case "SMS_SENT_SUCCESSFULLY":
                case "SMS_SENT_FAILED":
                case "NOCONCURRENTPLANNING_NOTIFICATION":
                case "PLANNING_SYNCED":
                case "NFC_NOTAVAILABLE":
                case "SYNC_REGISTRATION":
                case "SYNC_REGISTRATION_FINISHED":
                    _notificationFactory.CreateNotification(msg,
                        x => { NotificationMessage = x; });
                    break;
            }
        }
    }
}
