/*
 * Code-behind for the credential login page. It prefills the user field, sends the credentials to
 * the endpoint for the app type, and then routes the user onward. The switchAction built in the
 * constructor runs after a successful login. It saves or deletes the stored user name, then either
 * forces a password change or opens the signed-in landing page. The page also opens the terms and
 * privacy pages, switches back to the login-method chooser, and starts the forgotten-password
 * flow.
 */
using System;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement.PasswordManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Flurl.Http;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.SessionManagement
{
    public partial class LoginPage : ContentPage
    {
        private readonly string TermsAndConditionsUrl;
        private readonly string PrivacyNoticeUrl;
        private readonly System.Action switchAction;

        /// <summary>
        /// A field initializer, so it is always set. It replaces the whole root with a new
        /// navigation stack on LoginMethodPage instead of popping this page.
        /// </summary>
        private readonly System.Action returnAction = delegate
        {
            Device.BeginInvokeOnMainThread(delegate
            {
                Application.Current.MainPage = new NavigationPage(new LoginMethodPage());
            });
        };

        public LoginPage(string userEmail, bool isPasswordForgottenEnabled)
        {
            // Built in the constructor rather than as a field initializer because it reads the
            // User control, which belongs to the instance. It relies on LogIn having already
            // filled LoggedOnUser.
            switchAction = delegate
            {
                if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.SaveLogin)
                {
                    SessionHandling.Instance.SaveUserNameToSecureStorage(User.Text);
                } else
                {
                    // This branch also runs when there is no logged-on user, so the stored name is
                    // removed in that case too.
                    SessionHandling.Instance.DeleteUserNameFromSecureStorage();
                }
                if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ShouldChangePassword)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // If the user taps Cancel, nothing further happens and the login page
                        // stays showing, although the login has already succeeded.
                        if (await Application.Current.MainPage.DisplayAlert(
                            Language.GetTextById(292, "Passwort muss geändert werden"),
                            Language.GetTextById(293, "Bitte vergeben Sie ein neues Passwort."),
                            Language.GetTextById(24, "OK"),
                            Language.GetTextById(48, "Abbrechen")))
                        {
                            ChangePasswordPage changePasswordPage = new ChangePasswordPage(User.Text, false)
                            {
                                PasswordSetAction = async delegate {
                                    SessionHandling.Instance.LoggedOnUser.ShouldChangePassword = false;
                                    await SessionHandling.Instance.SaveLoggedOnUserAsync();
                                    Device.BeginInvokeOnMainThread(delegate {
                                        Application.Current.MainPage = SessionHandling.Instance.LoggedInLandingPage();
                                    });
                                }
                            };
                            Device.BeginInvokeOnMainThread(delegate
                            {
                                // The change page becomes the new root, replacing the login page,
                                // so there is no back navigation to it.
                                Application.Current.MainPage = new NavigationPage(changePasswordPage)
                                {
                                    BarBackgroundColor = App.StartScreenBackground,
                                    BarTextColor = App.StartScreenText
                                };
                            });
                        }
                    });
                } else
                {
                    Device.BeginInvokeOnMainThread(delegate
                    {
                        Application.Current.MainPage = SessionHandling.Instance.LoggedInLandingPage();
                    });
                }
            };
            InitializeComponent();
            // On Android the icon sizes of both entry fields are shrunk to 8.
            if (Device.RuntimePlatform == Device.Android)
            {
                User.ImageHeight = 8;
                User.ImageWidth = 8;
                Password.ImageHeight = 8;
                Password.ImageWidth = 8;
            }
            // A null or whitespace-only email leaves whatever the field already holds.
            if (!string.IsNullOrWhiteSpace(userEmail))
            {
                User.Text = userEmail;
            }
            ForgotPassword.IsVisible = isPasswordForgottenEnabled;
            // Both URLs are read once, at construction, from text ids with empty fallbacks.
            TermsAndConditionsUrl = Language.GetTextById(10009, "");
            PrivacyNoticeUrl = Language.GetTextById(10010, "");
        }

        private void ShowTerms(object sender, EventArgs args)
        {
            WebPage p = new WebPage(TermsAndConditionsUrl, WebContentType.html);
            // Pushing requires the root to be a NavigationPage. Otherwise a warning is logged and
            // the already-created WebPage is dropped.
            if (!(Application.Current.MainPage is NavigationPage np))
            {
                Logger.Warning("ShowTerms p is null");
                return;
            }
            np.PushAsync(p);
        }

        private void ShowPrivacy(object sender, EventArgs args)
        {
            WebPage p = new WebPage(PrivacyNoticeUrl, WebContentType.html);
            if (!(Application.Current.MainPage is NavigationPage np))
            {
                Logger.Warning("ShowPrivacy p is null");
                return;
            }
            np.PushAsync(p);
        }

        private void ChangeLoginMethod(object sender, EventArgs args)
        {
            if (returnAction != null)
            {
                returnAction();
            } else
            {
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                    this,
                    new Message
                    {
                        Title = "ReturnAction not set",
                        Text = "ReturnAction is null. Needs to be set.",
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    }
                );
            }
        }

        /// <summary>
        /// This is an async void event handler, so every failure has to be handled inside it. The
        /// catch below does that and also removes the overlay.
        /// </summary>
        private async void OnLoginButtonClicked(object sender, EventArgs args)
        {

            LoadingOverlay loadingOverlay = new LoadingOverlay(Language.GetTextById(10011, ""));
            Device.BeginInvokeOnMainThread(delegate {
                main.Children.Add(loadingOverlay);
            });
            try
            {
                // The app type picks the endpoint and the client tag sent with the request. For
                // any other AppType no request is made, and execution goes straight on to remove
                // the overlay and run switchAction.
                switch (MiddlewareRequest.AppType)
                {
                    case AppType.EMPLOYEE:
                        await SessionHandling.Instance.LogIn(
                            "login/logonAsEmployee",
                            User.Text.ToLower(),
                            Password.Text,
                            DependencyService.Get<SessionManagement.Sessionhandler.IFirebaseTokenHandler>().GetFirebaseToken(),
                            "empapp"
                        );
                        break;
                    case AppType.MANAGER:
                        await SessionHandling.Instance.LogIn(
                            "login/logonAsManager",
                            User.Text.ToLower(),
                            Password.Text,
                            DependencyService.Get<SessionManagement.Sessionhandler.IFirebaseTokenHandler>().GetFirebaseToken(),
                            "manapp"
                        );
                        break;
                }
                Device.BeginInvokeOnMainThread(delegate {
                    main.Children.Remove(loadingOverlay);
                });
                switchAction();
            } catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(delegate {
                    main.Children.Remove(loadingOverlay);
                });
                // A FlurlHttpException shows the fixed connection-error message. Any other
                // exception shows its own Message with no title.
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                    this,
                    e is FlurlHttpException ? new Message
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                        TextId = 32,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    } : new Message
                    {
                        Title = null,
                        Text = e.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    }
                );
            }
        }

        private void TriggerForgotPassword(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(
                    Language.GetTextById(248, "Passwort vergessen?"),
                    Language.GetTextById(253, "Ein heute gültiger Sicherheitstoken wird an Ihre hinterlegte E-Mail-Adresse versandt"),
                    Language.GetTextById(24, "OK"),
                    Language.GetTextById(48, "Abbrechen")
                ))
                {
                    StatusResponse response;
                    try
                    {
                        // PasswordManager.Forgot is called with whatever the User field holds at
                        // this moment.
                        response = await PasswordManager.Forgot(User.Text);
                        if (response.Status != "ok")
                        {
                            // A non-ok status is turned into an exception, so server rejections
                            // and transport errors reach the same alert in the catch.
                            throw new ServerException(response.Message);
                        }
                        // The second argument is true here, while the forced-change flow after
                        // login passes false.
                        ChangePasswordPage page = new ChangePasswordPage(User.Text, true);
                        Device.BeginInvokeOnMainThread(delegate
                        {
                            Navigation.PushAsync(page);
                        });
                    }
                    catch (Exception ex)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(
                            Language.GetTextById(248, "Passwort vergessen?"),
                            ex.Message,
                            Language.GetTextById(24, "OK")
                            );
                        });
                    }
                }
            });
        }
    }
}
