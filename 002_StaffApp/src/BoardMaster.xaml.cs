/*
 * Builds the side-menu page: the constructor loads the XAML, sets the page icon and binds a nested
 * view model whose menu list comes from the logged-on session user's rights and flags. The view
 * model fills the list once when it is created. It rebuilds the list each time the language-loaded
 * event fires, running the rebuild on the main thread. Each entry carries one of the MENU_ID
 * constants as its Id, so a chosen item can be matched by number rather than by its title. The
 * public ListView field exposes the XAML list control.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Com.Sage.AllaRix.Reusable.Interfaces;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoardMaster : ContentPage
    {
        /// <summary>
        /// Values stored in BoardMenuItem.Id for the entries built below; the numbers themselves
        /// have no order meaning, the menu order comes from RefreshMenuItems.
        /// </summary>
        public const int MENU_ID_OVERVIEW = 0;
        public const int MENU_ID_LOGOUT = 1;
        public const int MENU_ID_ABSENCES = 4;
        public const int MENU_ID_PAYSLIPS = 5;
        public const int MENU_ID_SICKNOTE_CREATION = 6;
        public const int MENU_ID_TRAVEL_EXPENSES = 7;
        public const int MENU_ID_CHANGE_PASSWORD = 8;
        public const int MENU_ID_WHISTLEBLOWING = 9;
        public const int MENU_ID_CALENDAR = 10;
        public const int MENU_ID_BALANCES = 11;
        public const int MENU_ID_TIME_ARCHIVE = 12;
        public const int MENU_ID_EMPLOYEE_RECRUIT = 13;
        public const int MENU_ID_RATE_COMPANY = 14;

        /// <summary>
        /// Assigned in the constructor after InitializeComponent, so it is null until the page has
        /// been constructed.
        /// </summary>
        public ListView ListView;

        class BoardMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<BoardMenuItem> MenuItems { get; set; }
            public string Username { get; set; }
            public string VersionNumber { get; set; }
            public string UserEmail { get; set; }

            /// <summary>
            /// Rebuilds the whole list in a fixed order, so the order of these checks is the order
            /// of the menu. With no session or no logged-on user only Logout is added. Example: a
            /// user with absence and pay rights, no other flags, and an empty SamlURL gets
            /// Absences, Payslips, Change password, Logout.
            /// </summary>
            private void RefreshMenuItems()
            {
                // Clearing first keeps repeated language reloads from stacking duplicate entries.
                MenuItems.Clear();

                if (SessionHandling.Instance?.LoggedOnUser != null)
                {
                    if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.absence))
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_ABSENCES, PictureFile = App.AbsenceImage, Title = "Geplante Abwesenheiten", TitleId = 60 });
                    }

                    if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.pay))
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_PAYSLIPS, PictureFile = App.MoneyBagImage, Title = "Meine Nettozettel", TitleId = 72 });
                    }

                    // The travel entry needs the travel right plus at least one of the four other
                    // rights; travel alone adds nothing.
                    if ((SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.illness) ||
                        SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.VoluntaryEmployee) ||
                        SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.MarginalEmployee) ||
                        SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.ConflictOfInterest)) &&
                        SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.travel))
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_TRAVEL_EXPENSES, PictureFile = App.RefundImage, Title = "Meine Reisen/Spesenbelege", TitleId = 229 });
                    }

                    if (SessionHandling.Instance.LoggedOnUser.HasBalances)
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_BALANCES, PictureFile = App.BalancesImage, Title = "Meine Salden", TitleId = 332 });
                    }

                    if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.my_times))
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_CALENDAR, PictureFile = App.CalendarImage, Title = "Kalender", TitleId = 306 });
                    }

                    if (SessionHandling.Instance.LoggedOnUser.ShowTimeAttestArchive)
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_TIME_ARCHIVE, PictureFile = App.TimeattestDrawerImage, Title = "Meine Zeitnachweise", TitleId = 383 });
                    }

                    if (SessionHandling.Instance.LoggedOnUser.EmployeesRecruitEmployees)
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_EMPLOYEE_RECRUIT, PictureFile = App.EmployeeRecruitImage, Title = "Mitarbeiter werben", TitleId = 429 });
                    }

                    // Both the flag and a non-null URL are required, so an enabled feature without
                    // a target stays hidden; the whistleblowing check below follows the same rule.
                    if (SessionHandling.Instance.LoggedOnUser.IsRateCompanyEnabled &&
                        SessionHandling.Instance.LoggedOnUser.RateCompanyURL != null)
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_RATE_COMPANY, PictureFile = App.RateCompanyImage, Title = "Arbeitgeber bewerten", TitleId = 442 });
                    }

                    if (SessionHandling.Instance.LoggedOnUser.IsWhistleBlowingEnabled &&
                        SessionHandling.Instance.LoggedOnUser.WhistleBlowingURI != null)
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_WHISTLEBLOWING, PictureFile = App.AnnouncementImage, Title = "Whistleblowing", TitleId = 277 });
                    }

                    // Password change is offered only when SamlURL is null or empty.
                    if (string.IsNullOrEmpty(SessionHandling.Instance.SamlURL))
                    {
                        MenuItems.Add(new BoardMenuItem { Id = MENU_ID_CHANGE_PASSWORD, PictureFile = App.PasswordChangeImage, Title = "Passwort ändern", TitleId = 249 });
                    }
                }

                // Added outside the session check, so Logout is present in every case and always
                // last.
                MenuItems.Add(new BoardMenuItem { Id = MENU_ID_LOGOUT, PictureFile = App.LogoutImage, Title = "Logout", TitleId = 6 });
            }

            public void OnLanguageLoaded(object sender, System.EventArgs e)
            {
                // The collection is bound to the list view, so its change notifications are raised
                // on the main thread.
                Device.BeginInvokeOnMainThread(() => RefreshMenuItems());
            }

            public BoardMasterViewModel()
            {
                // The handler is attached before the first build, and each new view model attaches
                // its own handler.
                Language.Loaded += OnLanguageLoaded;

                MenuItems = new ObservableCollection<BoardMenuItem>();
                RefreshMenuItems();
                // Null-conditional access leaves the name and email null when there is no session
                // or user.
                Username = SessionHandling.Instance?.LoggedOnUser?.UserName;
                UserEmail = SessionHandling.Instance?.LoggedOnUser?.UserEMail;
                // Resolves the platform-registered version service as a shared global instance.
                VersionNumber = DependencyService.Get<IVersionNumberHandler>(DependencyFetchTarget.GlobalInstance).GetVersionNumber();
            }

            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                // Returns early when nothing has subscribed.
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }

        public BoardMaster()
        {
            InitializeComponent();

            IconImageSource = "burger_white.png";

            // The menu reflects the session as it is when the page is created, until the next
            // language load.
            BindingContext = new BoardMasterViewModel();
            // Done after InitializeComponent, because the named MenuItemsListView element exists
            // only after the XAML is loaded.
            ListView = MenuItemsListView;
        }
    }
}
