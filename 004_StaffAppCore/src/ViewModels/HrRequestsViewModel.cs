/*
 * Builds the HR request menu. The vacation entry appears only when the stored configuration
 * enables vacation requests, using a tablet or a phone page depending on the stored layout. The
 * varia entry is always added. Each entry gets its own view model when the menu is built. Picking
 * an entry pushes its page and clears the selection so the same entry can be picked again, and
 * messages on "Notifications" with the listed subjects are shown here.
 */
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using StaffApp.Core.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class HrRequestsViewModel : BasicNavigationViewModel
    {
		private readonly IStore<ConfigurationRules> _configurationStore;
		private readonly INotificationMessageFactory _notificationFactory;
		private readonly AppState _appState;

		public HrRequestsViewModel()
        {
			IStorageFactory storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
			_configurationStore = storageFactory.GetItemStore<ConfigurationRules>(true);
			// Result blocks the constructor until the app state loads, so the layout is fixed for
			// this instance.
			_appState = storageFactory.GetItemStore<AppState>(true).Load().Result;
			_notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();
		}

        protected async override Task OnInitializing()
        {
            // Unsubscribing first keeps repeated initialization from adding a second
            // ShowNotification handler.
            MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");

			MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(this, "Notifications", ShowNotification);

			// The configuration is reloaded on each initialization, so the menu follows the
			// currently stored setting.
			var store = await _configurationStore.Load();
			bool requestVacationEnabled = store.HasRequestVacationEnabled;

            var hrMenu = new List<IHrMenu>();

			if (requestVacationEnabled)
			{
				if (_appState.Layout == LayoutEnum.TwoColumn)
				{
					hrMenu.Add(new HrMenu<HrRequestsVacationTablet>
					{
						Name = Localizations["HR_Requests_Absence_Vacation"],
						ViewModel = new HrRequestsVacationViewModel()
					});
				}
				else
				{
					hrMenu.Add(new HrMenu<HrRequestsVacation>()
					{
						Name = Localizations["HR_Requests_Absence_Vacation"],
						ViewModel = new HrRequestsVacationViewModel()
					});
				}
			}

			hrMenu.Add(new HrMenu<HrRequestsVaria>()
			{
				Name = Localizations["HR_Requests_Varia"],
				ViewModel = new HrRequestsVariaViewModel()
			});


			this.HrMenu = hrMenu;
        }

        protected override Task OnAppearing()
        {
            // Clears any selection left from before, so returning to this page starts with nothing
            // picked.
            SelectedMenu = null;
            return Task.CompletedTask;
        }

        private List<IHrMenu> _hrMenu = new List<IHrMenu>();

        public List<IHrMenu> HrMenu
        {
            get => _hrMenu;
            set
            {
                if (Equals(_hrMenu, value))
                    return;

                _hrMenu = value;
                OnPropertyChanged();
            }
        }

        private IHrMenu _selectedMenu;

        public IHrMenu SelectedMenu
        {
			get => _selectedMenu;
            set
            {
                if (Equals(_selectedMenu, value))
                    return;

                _selectedMenu = value;
				OnSelectedMenuChanged();

				OnPropertyChanged();
            }
        }

        protected async void OnSelectedMenuChanged()
		{
			if (SelectedMenu is IHrMenu menu)
			{
				// Clearing re-enters the setter and this handler, where the pattern test fails on
				// null and returns. Clearing before the push lets the same entry be picked again
				// later.
				SelectedMenu = null;
				var page = menu.GetView();
				await Navigation.PushAsync(page);
			}
        }

		private void ShowNotification(SimpleNotificationMessage msg)
		{
			// Unlike the vacation list, this handler has no "BAD_REQUEST" case, so that subject is
			// ignored here.
			switch (msg.Subject)
			{
				case "NO_CONNECTION":
				case "CLEAR":
				case "HR_VARIA_REQUEST_SENT":
					{
						_notificationFactory.CreateNotification(msg, x => NotificationMessage = x);
					}
					break;
			}
		}
	}
}
