/*
 * Sets up the Xamarin.Forms application: it loads a light or dark resource dictionary and copies
 * its colors and image names into static properties, initializes session handling and middleware
 * request settings, and then picks the first page based on whether a stored user is logged on. Web
 * request exceptions and unhandled exceptions both end in OnWebRequestExceptionAction, which logs
 * the message and, when a user is logged on, logs out and shows the message over the login
 * navigation page. OnStart fetches versions and pushes the Firebase token, and falls back to the
 * login page with an error text if either throws. OnResume repeats the biometric check, rebuilds
 * the landing page after an iOS theme change and refreshes the visible RefreshingPage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Timer = System.Timers.Timer;

namespace Com.Sage.AllaRix.Reusable.AppCommons
{
	[SuppressMessage("ReSharper", "MemberCanBeInternal")]
    public partial class App : Application
    {
	    /// <summary>
	    /// Theme applied at startup, compared with Current.RequestedTheme in OnResume on iOS. The
	    /// RequestedThemeChanged handler swaps resources through Change without updating this
	    /// field, so a theme change seen while the app runs still triggers the landing page rebuild
	    /// on the next resume.
	    /// </summary>
	    private OSAppTheme activeTheme;
        #region Themable resources
		
		/// <summary>
		/// Static and filled by Change from the active resource dictionary; before the constructor
		/// runs they hold default values. They raise no change notification, so anything that read
		/// a value keeps it until it reads again.
		/// </summary>
		public static Color PrimaryText { get; private set; }
		public static Color SecondaryText { get; private set; }
		public static Color AccentedText { get; private set; }
		public static Color Error { get; private set; }
		public static Color LoginNOK { get; private set; }
		public static Color Blank { get; private set; }
		public static Color LoginOK { get; private set; }
		public static Color Link { get; private set; }
		public static Color Action { get; private set; }
		public static Color OverlayBackground { get; private set; }
		public static Color StartScreenBackground { get; private set; }
		public static Color PictureOk { get; private set; }
		public static Color AccentedInfo { get; private set; }
		public static Color Divider { get; private set; }
		public static Color ButtonPanelDivider { get; private set; }
		public static Color DisabledButton { get; private set; }
		public static Color StartScreenButton { get; private set; }
		public static Color AccentedBackground { get; private set; }
		public static Color ButtonText { get; private set; }
		public static Color BarBackground { get; private set; }
		public static Color BarText { get; private set; }
		public static Color HeaderBackground { get; private set; }
		public static Color StartScreenLine { get; private set; }
		public static Color StartScreenText { get; private set; }
		public static Color FadedText { get; private set; }
		public static Color MyTimesDayName { get; private set; }
		public static Color MyTimesCurrentMonth { get; private set; }
		public static Color MyTimesCurrentDay { get; private set; }
		public static Color MyTimesSelectedDay { get; private set; }
		public static Color MyTimesTitle { get; private set; }
		public static Color MyTimesErrorAppointment { get; private set; }
		public static Color MyTimesBookingAppointment { get; private set; }
		public static Color MyTimesInfoAppointment { get; private set; }
		public static Color MyTimesHintAppointment { get; private set; }
		public static Color MyTimesApproveAppointment { get; private set; }
		public static Color MyTimesSpecialAppointment { get; private set; }
		public static Color MyTimesBalance { get; private set; }
		public static Color OverThreshold { get; private set; }
		public static Color UnderThreshold { get; private set; }
		public static Color ReportsPresence { get; private set; }
		public static Color ReportsAutomatedBooking { get; private set; }
		/// <summary>
		/// Image names taken from the same resource dictionary as the colors, so each theme can
		/// point to its own image files.
		/// </summary>
		public static string AbsenceImage { get; private set; }
		public static string AnnouncementImage { get; private set; }
		public static string BalancesImage { get; private set; }
		public static string CalendarImage { get; private set; }
		public static string DashboardImage { get; private set; }
		public static string LogoutImage { get; private set; }
		public static string MoneyBagImage { get; private set; }
		public static string PasswordChangeImage { get; private set; }
		public static string TimeattestDrawerImage { get; private set; }
		public static string CheckedImage { get; private set; }
		public static string UncheckedImage { get; private set; }
		public static string TravelsectionImage { get; private set; }
		public static string RefundImage { get; private set; }
		public static string AbsentImage { get; private set; }
		public static string PresentImage { get; private set; }
		public static string AutomaticImage { get; private set; }
		public static string PresentAwayImage { get; private set; }
		public static string EmployeeRecruitImage { get; private set; }
		public static string RateCompanyImage { get; private set; }
		#endregion

        /// <summary>
        /// Only logs when no user is logged on. With a user, it logs out first and then queues the
        /// message on the main thread, since the unhandled exception event and request callbacks
        /// may run on another thread.
        /// </summary>
        private void OnWebRequestExceptionAction(Message actionMessage)
        {
             Logger.Error(actionMessage.Text);
            if (SessionHandling.Instance.LoggedOnUser != null)
            {
                SessionHandling.Instance.LogOutAndReturnToLogin();
                Device.BeginInvokeOnMainThread(()=>MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(SessionHandling.Instance.NavigationPageForLogin, actionMessage));
            }
        }

        private void Change(OSAppTheme theme)
        {
            // The cast on the light branch gives both arms of the conditional a common type; the
            // whole Resources dictionary is replaced, not merged.
            Resources = theme == OSAppTheme.Dark ? new DarkThemeResourceDictionary() : (ResourceDictionary)new LightThemeResourceDictionary();
            #region Settings themable resources
            // Each key must exist in both theme dictionaries or the lookup throws, and each value
            // must be a Color or string to match its cast; adding a themable value means adding a
            // property, a line here and an entry in both dictionaries.
            PrimaryText = (Color)Current.Resources["PrimaryText"];
			SecondaryText = (Color)Current.Resources["SecondaryText"];
			AccentedText = (Color)Current.Resources["AccentedText"];
			Error = (Color)Current.Resources["Error"];
			LoginNOK = (Color)Current.Resources["LoginNOK"];
			LoginOK = (Color)Current.Resources["LoginOK"];
			StartScreenButton = (Color)Current.Resources["StartScreenButton"];
			FadedText = (Color)Current.Resources["FadedText"];
			Blank = (Color)Current.Resources["Blank"];
			Link = (Color)Current.Resources["Link"];
			Action = (Color)Current.Resources["Action"];
			OverlayBackground = (Color)Current.Resources["OverlayBackground"];
			PictureOk = (Color)Current.Resources["PictureOk"];
			AccentedInfo = (Color)Current.Resources["AccentedInfo"];
			Divider = (Color)Current.Resources["Divider"];
			DisabledButton = (Color)Current.Resources["DisabledButton"];
			AccentedBackground = (Color)Current.Resources["AccentedBackground"];
			ButtonText = (Color)Current.Resources["ButtonText"];
			BarBackground = (Color)Current.Resources["BarBackground"];
			BarText = (Color)Current.Resources["BarText"];
			HeaderBackground = (Color)Current.Resources["HeaderBackground"];
			StartScreenBackground = (Color)Current.Resources["StartScreenBackground"];
			StartScreenLine = (Color)Current.Resources["StartScreenLine"];
			StartScreenText = (Color)Current.Resources["StartScreenText"];
			ButtonPanelDivider = (Color)Current.Resources["ButtonPanelDivider"];
			MyTimesDayName = (Color)Current.Resources["MyTimesDayName"];
			MyTimesCurrentMonth = (Color)Current.Resources["MyTimesCurrentMonth"];
			MyTimesCurrentDay = (Color)Current.Resources["MyTimesCurrentDay"];
			MyTimesSelectedDay = (Color)Current.Resources["MyTimesSelectedDay"];
			MyTimesTitle = (Color)Current.Resources["MyTimesTitle"];
			MyTimesErrorAppointment = (Color)Current.Resources["MyTimesErrorAppointment"];
			MyTimesBookingAppointment = (Color)Current.Resources["MyTimesBookingAppointment"];
			MyTimesInfoAppointment = (Color)Current.Resources["MyTimesInfoAppointment"];
			MyTimesHintAppointment = (Color)Current.Resources["MyTimesHintAppointment"];
			MyTimesApproveAppointment = (Color)Current.Resources["MyTimesApproveAppointment"];
			MyTimesSpecialAppointment = (Color)Current.Resources["MyTimesSpecialAppointment"];
			MyTimesBalance = (Color)Current.Resources["MyTimesBalance"];
			OverThreshold = (Color)Current.Resources["OverThreshold"];
			UnderThreshold = (Color)Current.Resources["UnderThreshold"];
			ReportsPresence = (Color)Current.Resources["ReportsPresence"];
			ReportsAutomatedBooking = (Color)Current.Resources["ReportsAutomatedBooking"];
			AbsenceImage = (string)Current.Resources["AbsenceImage"];
			AnnouncementImage = (string)Current.Resources["AnnouncementImage"];
			BalancesImage = (string)Current.Resources["BalancesImage"];
			CalendarImage = (string)Current.Resources["CalendarImage"];
			DashboardImage = (string)Current.Resources["DashboardImage"];
			LogoutImage = (string)Current.Resources["LogoutImage"];
			MoneyBagImage = (string)Current.Resources["MoneyBagImage"];
			PasswordChangeImage = (string)Current.Resources["PasswordChangeImage"];
			TimeattestDrawerImage = (string)Current.Resources["TimeattestDrawerImage"];
			CheckedImage = (string)Current.Resources["CheckedImage"];
			UncheckedImage = (string)Current.Resources["UncheckedImage"];
			TravelsectionImage = (string)Current.Resources["TravelsectionImage"];
			RefundImage = (string)Current.Resources["RefundImage"];
			AbsentImage = (string)Current.Resources["AbsentImage"];
			PresentImage = (string)Current.Resources["PresentImage"];
			AutomaticImage = (string)Current.Resources["AutomaticImage"];
			PresentAwayImage = (string)Current.Resources["PresentAwayImage"];
			EmployeeRecruitImage = (string)Current.Resources["EmployeeRecruitImage"];
			RateCompanyImage = (string)Current.Resources["RateCompanyImage"];

            #endregion
        }
		/// <summary>
		/// Takes the app type, a factory for the logged-in landing page, the required versions and
		/// an HTTP timeout that defaults to 0.
		/// </summary>
		public App(AppType type, Func<Page> landingPageFunction, Version requiredMiddlewareVersion, Version requiredNORTAFENVersion, Version requiredProgressVersion, int customHttpTimeOut = 0)
		{
            InitializeComponent();

            // Subscribed before session initialization so that exceptions thrown later in startup
            // are logged. The handler builds a fixed message with title id 25 and confirm id 24
            // and routes it like a failed web request.
            AppDomain.CurrentDomain.UnhandledException += (sender, unhandledExceptionEventArgs) =>
			{
				Logger.Error($"CATCHED UNHANDLED EXCEPTION ({sender}) :{unhandledExceptionEventArgs}");
                var actionMessage = new Message { Title = "Fehler", TitleId = 25, ConfirmText = "OK", ConfirmTextId = 24 };
				OnWebRequestExceptionAction(actionMessage);
			};
			
            #region Init User

            // Only iOS follows the system theme and listens for changes; other platforms stay on
            // Light, and the theme check in OnResume is iOS-only as well.
            if(Device.RuntimePlatform == Device.iOS){ //Supporting Dark Mode only offically in iOS
                Change(Application.Current.RequestedTheme);
                activeTheme = Application.Current.RequestedTheme;
                Application.Current.RequestedThemeChanged += (sender, args) => Change(args.RequestedTheme);
            }
            else
            {
                Change(OSAppTheme.Light);
                activeTheme = OSAppTheme.Light;
            }

            
            // Request settings are set next to session initialization, which is wrapped in
            // ExecuteSync and Wait so the constructor blocks until it finishes; LoggedOnUser is
            // read further down and must already reflect the stored session.
            MiddlewareRequest.CustomTimeOut = customHttpTimeOut;
            ((System.Action)(() => SessionHandling.Init().Wait())).ExecuteSync();

			// Stored as a factory, not a page, so ShowLoggedInLandingPage and OnResume can build a
			// fresh landing page each time.
			SessionHandling.Instance.LoggedInLandingPage = landingPageFunction;
            MiddlewareRequest.AppType = type;
			MiddlewareRequest.OnWebRequestException += OnWebRequestExceptionAction;
			
			#endregion

            SessionHandling.Instance.RequiredMiddlewareVersion = requiredMiddlewareVersion;
            SessionHandling.Instance.RequiredNORTAFENVersion = requiredNORTAFENVersion;
            SessionHandling.Instance.RequiredProgressVersion = requiredProgressVersion;
			// Login page and its NavigationPage are created once and reused: the constructor,
			// OnStart and OnWebRequestExceptionAction all show this same instance, and OnStart
			// writes its error text into this LoginPage.
			SessionHandling.Instance.LoginPage = new LoginMethodPage();
			SessionHandling.Instance.NavigationPageForLogin = new NavigationPage(SessionHandling.Instance.LoginPage);

            // Three cases: no stored user shows login; a user who must change the password is
            // logged out and sent to login; any other user gets the landing page.
            if (SessionHandling.Instance.LoggedOnUser == null)
			{
				
				MainPage = SessionHandling.Instance.NavigationPageForLogin; // go to login and menu will appear after signing in
			}
			else
			{
				if (SessionHandling.Instance.LoggedOnUser.ShouldChangePassword)
				{
					// The message tuple returned by LogOut is ignored here, unlike in OnStart.
					SessionHandling.Instance.LogOut();
                    MainPage = SessionHandling.Instance.NavigationPageForLogin;//go and change password excplicitly and login again
				}
				else
				{
                    ShowLoggedInLandingPage();
                }
			}
		}

        /// <summary>
        /// The biometric check runs only when the landing page is a MasterDetailPage whose Detail
        /// is a NavigationPage; any other page shape skips it here, while OnResume calls it with
        /// null instead.
        /// </summary>
        private void ShowLoggedInLandingPage()
        {
            MainPage = SessionHandling.Instance.LoggedInLandingPage();

            if (MainPage is MasterDetailPage masterDetailPage &&
                masterDetailPage.Detail is NavigationPage navigationPage
              )
            { // if biometrics setting do biometrics check 
                Biometrics.AuthenticateIfNeeded(navigationPage);
            }
        }

        /// <summary>
        /// Only synchronous exceptions from the version request or the first token attempt are
        /// caught; token retries started by UpdateFirebaseToken run later on a timer, outside this
        /// try.
        /// </summary>
        protected override void OnStart()
		{
			// go back to login if request to first Middleware results in exception
			try
			{
				if (SessionHandling.Instance.LoggedOnUser != null)
				{
					MiddlewareRequest.GetNORTAFENVersionsFromMiddleware();
                    UpdateFirebaseToken();
                }
            }
            catch (Exception e)
            {
                var exceptionMessage = SessionHandling.Instance.LogOut();
                // LogOut returns a message and text id; when its message is empty, a fixed
                // fallback text with id 32 is shown on the login page instead.
                if (string.IsNullOrEmpty(exceptionMessage.Item1))
                {
                    SessionHandling.Instance.LoginPage.ErrorMessageString = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen";
                    SessionHandling.Instance.LoginPage.ErrorTextId = 32;
                }
                else
                {
                    SessionHandling.Instance.LoginPage.ErrorMessageString = exceptionMessage.Item1;
                    SessionHandling.Instance.LoginPage.ErrorTextId = exceptionMessage.Item2;
                }
                Current.MainPage = SessionHandling.Instance.NavigationPageForLogin;
                Logger.Debug("UpdateFirebaseToken was not executed");
            }
		}

        /// <summary>
        /// Sends the token as soon as it is non-empty; otherwise starts a one-shot 1000 ms timer
        /// that calls this method again, so it polls about once a second with no upper limit. A
        /// token that appears after 2.5 s is sent on the fourth attempt, about 3 s in. Retries run
        /// on a thread-pool thread, and each one creates a new timer.
        /// </summary>
        private void UpdateFirebaseToken()
        {
            var fireBase = DependencyService.Get<IFirebaseTokenHandler>().GetFirebaseToken();
            if (!string.IsNullOrEmpty(fireBase))
            {
                SessionHandling.Instance.UpdateFirebaseToken(fireBase);
                return;
            }
            var timer = new Timer(1000)
            {
                AutoReset = false
            };
            timer.Elapsed += (sender, eventArgs) =>
            {
                UpdateFirebaseToken();
            };
            timer.Start();
        }

        protected override void OnSleep()
        {
        }

		/// <summary>
		/// Only acts when a user is logged on. After the biometric call it sends the current token
		/// directly, without the empty check or retry used in UpdateFirebaseToken.
		/// </summary>
		protected override void OnResume()
		{
            if (SessionHandling.Instance.LoggedOnUser != null)
            {
                if (MainPage is MasterDetailPage masterDetailPage &&
                    masterDetailPage.Detail is NavigationPage navigationPage
                   )
                { // if biometrics setting do biometrics check
                    // On iOS a theme change since the last check rebuilds the landing page from
                    // the factory, and navigationPage is read again from the new page; it becomes
                    // null if the new page is not a MasterDetailPage with a NavigationPage detail.
                    if(Device.RuntimePlatform == Device.iOS && Current.RequestedTheme != activeTheme) 
                    {
                        activeTheme = Current.RequestedTheme;
                        MainPage = SessionHandling.Instance.LoggedInLandingPage();
                        navigationPage = (MainPage as MasterDetailPage)?.Detail as NavigationPage;
                    }
                    // The biometric check uses the NavigationPage of the page that is showing
                    // after any rebuild above.
                    Biometrics.AuthenticateIfNeeded(navigationPage, CallRefreshOnRefreshingPages);

                }
                else
                    Biometrics.AuthenticateIfNeeded(null, CallRefreshOnRefreshingPages);

                SessionHandling.Instance.UpdateFirebaseToken(DependencyService.Get<IFirebaseTokenHandler>().GetFirebaseToken());
            }
        }

        /// <summary>
        /// iOS only. Refreshes the page shown in the detail NavigationPage when it is a
        /// RefreshingPage, or the selected tab when that page is a TabbedPage; pages nested deeper,
        /// such as a NavigationPage inside a tab, are not searched.
        /// </summary>
        private void CallRefreshOnRefreshingPages()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (MainPage is MasterDetailPage masterDetailPage &&
                    masterDetailPage.Detail is NavigationPage navigationPage)
                {
                    {
                        if (navigationPage.CurrentPage is RefreshingPage refreshingPage)
                        {
                            refreshingPage.RefreshLists();
                            return;
                        }

                        if (navigationPage.CurrentPage is TabbedPage tabbedPage)
                        {
                            if (tabbedPage.CurrentPage is RefreshingPage refreshingPageInTabbedPage)
                            {
                                refreshingPageInTabbedPage.RefreshLists();
                            }
                        }
                    }
                }
            }
        }
    }
}
