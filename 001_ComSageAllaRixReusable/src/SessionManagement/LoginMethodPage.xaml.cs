/*
 * Collects a user e-mail, looks up the middleware endpoint that serves that user, checks that the
 * backend versions meet the app's minimums, and then sends the user either to a SAML web login or
 * to a password LoginPage. The constructor seeds default German or English texts for the ids the
 * page uses, loads the XAML, reads the terms and privacy links from those texts, and prefills the
 * e-mail from secure storage. GetLogin drives the flow and sets
 * SessionHandling.Instance.LoggedOnUser and MiddlewareRequest.MiddleWareURI, which the later
 * middleware calls rely on. It turns every failure into a message dialog. For SAML, the WebPage
 * callback feeds ProcessSAMLResponse, which loads the user settings and replaces the main page, or
 * restarts this page with an error through CancelLogin. OnAppearing shows any error handed over
 * that way and clears MiddlewareInfo, so each attempt reads the versions again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Flurl.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Com.Sage.AllaRix.Reusable.SessionManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginMethodPage : ContentPage
    {
        /// <summary>
        /// Error text that CancelLogin hands to a new instance of this page; OnAppearing shows it
        /// once and then empties it.
        /// </summary>
        public string ErrorMessageString { get; set; }
        /// <summary>
        /// Text id sent with ErrorMessageString; OnAppearing sets it back to -1 after showing the
        /// message.
        /// </summary>
        public int ErrorTextId { get; set; }
        /// <summary>
        /// The overlay starts with empty text; GetLogin replaces it with one showing text 10011
        /// before adding it to Main. The remove calls act on whichever instance this field holds at
        /// that moment.
        /// </summary>
        LoadingOverlay loadingOverlay = new LoadingOverlay("");
        /// <summary>
        /// Read once in the constructor from text 10009, after the defaults are pushed. Because the
        /// field is readonly, a later language change does not update it.
        /// </summary>
        private readonly string TermsAndConditionsUrl;
        private readonly string PrivacyNoticeUrl;
        public LoginMethodPage()
        {
            // On iOS this keeps the page content inside the safe area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Logger.Debug("IsGerman:" + Language.IsGerman);
            // Pushes defaults for every text id this page and its follow-up messages read: German
            // when Language.IsGerman is true, English otherwise. Both branches push the same set
            // of ids, so either language covers all of them.
            if (Language.IsGerman)
            {
                Language.PushTranslationIfNotSet(10001, "Willkommen!");
                Language.PushTranslationIfNotSet(10002, "Schön Sie zu sehen.");
                Language.PushTranslationIfNotSet(10003, "E-Mail-Adresse");
                Language.PushTranslationIfNotSet(10004, "Passwort");
                Language.PushTranslationIfNotSet(10005, "Durch eine Anmeldung werden die folgenden Bedingungen akzeptiert: ");
                Language.PushTranslationIfNotSet(10006, "Nutzungsbedingungen");
                Language.PushTranslationIfNotSet(10007, "Datenschutzbedingungen");
                Language.PushTranslationIfNotSet(10008, "Anmeldung beginnen");
                Language.PushTranslationIfNotSet(10009, "https://www.fabrikam.example/~/media/group/files/products/fabrikam-global-app-terms-and-conditions-de-de.pdf");
                Language.PushTranslationIfNotSet(10010, "https://www.fabrikam.example/~/media/group/files/terms/fabrikam-privacy-notice-de.pdf");
                Language.PushTranslationIfNotSet(10011, "Verbindung wird hergestellt");
                Language.PushTranslationIfNotSet(10012, "Die App benötigt eine höhere Fabrikam NORTAFEN Middleware Version");
                Language.PushTranslationIfNotSet(10013, "Andere Benutzer-Email wählen.");
                Language.PushTranslationIfNotSet(10014, "Bitte geben Sie eine Benutzer-Email an.");
                Language.PushTranslationIfNotSet(10015, "Anmelden");
                Language.PushTranslationIfNotSet(10016, "Passwort vergessen");
                Language.PushTranslationIfNotSet(10017, "Willkommen zu Ihrem Fabrikam NORTAFEN Mobility Zugang - die Verbindung zu Ihrer NORTAFEN kann noch nicht hergestellt werden. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(10018, "Ein Fehler beim Verbinden zu Progress ist aufgetreten");
                Language.PushTranslationIfNotSet(10019, "Kein 'Endpoint' gefunden für den Benutzer");
                // The version texts use {$n} placeholders, numbered per id. VersionErrorMessage
                // fills them through UpdateParameterForTranslation before it returns a Message
                // with that TextId.
                Language.PushTranslationIfNotSet(175, "Für den Login wird mindestens NORTAFEN-Version {$1}, Progress-Version {$2} und Middleware-Version {$3} benötigt. Aktuell haben Sie NORTAFEN-Version {$4}, Progress-Version {$5} und Middleware-Version {$6}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(176, "Für den Login wird mindestens NORTAFEN-Version {$1} und Middleware-Version {$2} benötigt. Aktuell haben Sie NORTAFEN-Version {$3} und Middleware-Version {$4}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(177, "Für den Login wird mindestens Progress-Version {$1} und Middleware-Version {$2} benötigt. Aktuell haben Sie Progress-Version {$3} und Middleware-Version {$4}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(160, "Für den Login wird mindestens NORTAFEN-Version {$1} und Progress-Version {$2} benötigt. Aktuell haben Sie NORTAFEN-Version {$3} und Progress-Version {$4}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(165, "Für den Login wird mindestens NORTAFEN-Version {$1} benötigt. Aktuell haben Sie NORTAFEN-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(166, "Für den Login wird mindestens Progress-Version {$1} benötigt. Aktuell haben Sie Progress-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(174, "Für den Login wird mindestens Middleware-Version {$1} benötigt. Aktuell haben Sie Middleware-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.");
                Language.PushTranslationIfNotSet(249, "Passwort ändern");
                Language.PushTranslationIfNotSet(279, "Kleinbuchstaben");
                Language.PushTranslationIfNotSet(280, "Großbuchstaben");
                Language.PushTranslationIfNotSet(281, "Mindestens eine Zahl");
                Language.PushTranslationIfNotSet(282, "Mindestens ein Sonderzeichen");
                Language.PushTranslationIfNotSet(284, "Dein Passwort muss {$1} von {$2} Kriterien erfüllen");
                Language.PushTranslationIfNotSet(290, "Mindestens {$1} Zeichen");
                Language.PushTranslationIfNotSet(294, "Sicherheitstoken eingeben");
            }
            else
            {
                Language.PushTranslationIfNotSet(10001, "Hello!");
                Language.PushTranslationIfNotSet(10002, "Nice to see you.");
                Language.PushTranslationIfNotSet(10003, "E-Mail Adress");
                Language.PushTranslationIfNotSet(10004, "Password");
                Language.PushTranslationIfNotSet(10005, "With login you accept the following conditions: ");
                Language.PushTranslationIfNotSet(10006, "Terms of conditions");
                Language.PushTranslationIfNotSet(10007, "Privacy conditions");
                Language.PushTranslationIfNotSet(10008, "Start Login");
                Language.PushTranslationIfNotSet(10009, "https://www.fabrikam.example/~/media/group/files/products/fabrikam-global-app-terms-and-conditions.pdf");
                Language.PushTranslationIfNotSet(10010, "https://www.fabrikam.example/~/media/group/files/about-fabrikam/fabrikam_privacy_notice_may_2018.pdf");
                Language.PushTranslationIfNotSet(10011, "Connecting...");
                Language.PushTranslationIfNotSet(10012, "App needs higher Fabrikam NORTAFEN Middleware Version");
                Language.PushTranslationIfNotSet(10013, "Use different user-e-mail.");
                Language.PushTranslationIfNotSet(10014, "Please enter an user-e-mail.");
                Language.PushTranslationIfNotSet(10015, "Login");
                Language.PushTranslationIfNotSet(10016, "Forgot password");
                Language.PushTranslationIfNotSet(10017, "Wellcome to Fabrikam NORTAFEN Mobility - the connection to your NORTAFEN can not be established. Please contact your system-administrator.");
                Language.PushTranslationIfNotSet(10018, "An error occurred trying to connect to NORTAFEN");
                Language.PushTranslationIfNotSet(10019, "No 'Endpoint' was found for user");
                Language.PushTranslationIfNotSet(175, "Login requires at least NORTAFEN-Version {$1}, Progress-Version {$2} and Middleware-Version {$3}. You currently use NORTAFEN-Version {$4}, Progress-Version {$5} and Middleware-Version {$6}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(176, "Login requires at least NORTAFEN-Version {$1} and Middleware-Version {$2}. You currently use NORTAFEN-Version {$3} and Middleware-Version {$4}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(177, "Login requires at least Progress-Version {$1} and Middleware-Version {$2}.You currently use Progress-Version {$3} and Middleware-Version {$4}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(160, "Login requires at least NORTAFEN-Version {$1} and Progress-Version {$2}. You currently use NORTAFEN-Version {$3} and Progress-Version {$4}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(165, "Login requires at least NORTAFEN-Version {$1}. You currently use NORTAFEN-Version {$2}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(166, "Login requires at least Progress-Version {$1}. You currently use Progress-Version {$2}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(174, "Login requires at least Middleware-Version {$1}. You currently use Middleware-Version {$2}. Please contact your System Administrator.");
                Language.PushTranslationIfNotSet(249, "Change password");
                Language.PushTranslationIfNotSet(279, "Lower case");
                Language.PushTranslationIfNotSet(280, "Uppercase");
                Language.PushTranslationIfNotSet(281, "At least 1 digit");
                Language.PushTranslationIfNotSet(282, "At least 1 special character");
                Language.PushTranslationIfNotSet(284, "Your password must meet {$1} of {$2} criterias");
                Language.PushTranslationIfNotSet(290, "At least {$1} character");
                Language.PushTranslationIfNotSet(294, "Enter security token");
            }

            // A failure in InitializeComponent is only logged, so the constructor still goes on to
            // read the links and the stored e-mail.
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            // Read after the pushes above, so both ids hold at least the default link for the
            // chosen language.
            TermsAndConditionsUrl = Language.GetTextById(10009);
            PrivacyNoticeUrl = Language.GetTextById(10010);

            // The method is async void and is not awaited, so the e-mail field can be filled after
            // the page has already appeared.
            LoadUserNameFromSecureStorage();
        }

        /// <summary>
        /// Opens the terms link in a WebPage. It is pushed only when the app's main page is a
        /// NavigationPage; otherwise a warning is logged and nothing is shown. PushAsync is not
        /// awaited.
        /// </summary>
        private void ShowTerms(object sender, EventArgs args)
        {
            WebPage p = new WebPage(TermsAndConditionsUrl, WebContentType.html);
            if (Application.Current.MainPage is NavigationPage np)
            {
                np.PushAsync(p);
            }
            else
            {
                Logger.Warning("ShowTerms p is null");
            }

        }

        /// <summary>
        /// Same pattern as ShowTerms, using the privacy link read in the constructor.
        /// </summary>
        private void ShowPrivacy(object sender, EventArgs args)
        {
            WebPage p = new WebPage(PrivacyNoticeUrl, WebContentType.html);
            if (Application.Current.MainPage is NavigationPage np)
            {
                np.PushAsync(p);
            }
            else
            {
                Logger.Warning("ShowPrivacy p is null");
            }
        }

        /// <summary>
        /// Login button handler. The steps run strictly in order, and each one depends on the
        /// previous: endpoint lookup, setting the middleware URI, reading versions, checkProgress,
        /// the version check, then the login-method query. Because the method is async void, every
        /// failure must be caught here; both catch blocks remove the overlay and show a dialog.
        /// </summary>
        private async void GetLogin(object sender, EventArgs args)
        {
            Logger.Debug("GetLogin called");
            // A null or empty e-mail stops here, before the overlay is added or any network call
            // is made.
            if (string.IsNullOrEmpty(User.Text))
            {
                // Uses text id 10014, which the constructor seeded in both languages.
                var errorMessage = new Message
                {
                    ConfirmText = "OK",
                    ConfirmTextId = 24,
                    Text = "Bitte geben Sie eine Benutzer-Email an.",
                    TextId = 10014
                };
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
                return;
            }
            Endpoint endpoint;
            try
            {
                // A new overlay replaces the field, so the catch blocks and
                // RemoveLoadingOverlayFromAction remove this instance. It is added on the main
                // thread.
                loadingOverlay = new LoadingOverlay(Language.GetTextById(10011));
                Device.BeginInvokeOnMainThread(() => Main.Children.Add(loadingOverlay));


                SessionHandling.Instance.LoggedOnUser = new User
                {
                    UserEMail = User.Text.ToLower(),
                    UserName = User.Text
                };
                // The endpoint lookup goes to the assigner URL with the lowercased e-mail as the
                // user parameter. The result is a tuple of the body and the HTTP status.
                var serviceClient = new ServiceClient(MiddlewareRequest.AssignerURL);
                var endpointResult = await serviceClient.Get<Endpoint>("endpoint", null, new UserAsUriParameter { User = User.Text.ToLower() });
                endpoint = endpointResult.Item1;
                // Any status other than 200, or a missing Uri, aborts with text 10019. This
                // exception lands in the general catch, which shows its Message.
                if (endpointResult.Item2 != HttpStatusCode.OK || endpoint.Uri == null)
                {
                    throw new InvalidUserOrPasswordException(Language.GetTextById(10019, "Kein 'Endpoint' gefunden für den Benutzer"));
                }
                // From here on, MiddlewareRequest calls go to this user's endpoint, so it must be
                // set before the versions request.
                MiddlewareRequest.MiddleWareURI = endpoint.Uri;
                await MiddlewareRequest.GetNORTAFENVersionsFromMiddleware();
                // A non-empty Error from login/checkProgress is thrown with that text as its
                // message, so the general catch shows it to the user.
                var nortafenStatusResult = await MiddlewareRequest.GetFromMiddleware<NortafenStatus>("login/checkProgress", null);
                var nortafenStatus = nortafenStatusResult.Item1;
                if (!string.IsNullOrEmpty(nortafenStatus.Error))
                {
                    throw new Exception(nortafenStatus.Error);
                }
                // This runs only after GetNORTAFENVersionsFromMiddleware has filled MiddlewareInfo for
                // the current endpoint. A non-null result aborts the login through the
                // VersionException branch.
                var checkVersionResult = VersionErrorMessage();
                if (checkVersionResult != null)
                {
                    throw new VersionException(checkVersionResult);
                }

                // AppType EMPLOYEE sends "EmpApp"; any other value sends "ManApp". The user is
                // sent with the typed casing, unlike the endpoint lookup, which lowercases it.
                var lsup = new LoginSettingUriParameter
                {
                    LoginType = MiddlewareRequest.AppType == AppType.EMPLOYEE ? "EmpApp" : "ManApp",
                    User = User.Text
                };
                var loginSettingResult = await MiddlewareRequest.GetFromMiddleware<LoginSetting>("login/loginMethod", lsup);
                var loginSetting = loginSettingResult.Item1;
                // SAML branch: the SamlUri is kept in the session and in secure storage under
                // "SamlURL", the overlay is removed, and a WebPage is pushed on the parent
                // NavigationPage. If the parent is not a NavigationPage, or AppType is neither
                // EMPLOYEE nor MANAGER, nothing is pushed.
                if (loginSetting.IsSamlActive)
                {
                    SessionHandling.Instance.SamlURL = loginSetting.SamlUri;
                    await SecureStorage.SetAsync("SamlURL", SessionHandling.Instance.SamlURL);
                    RemoveLoadingOverlayFromAction();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (Parent is NavigationPage np)
                        {
                            if (MiddlewareRequest.AppType == AppType.EMPLOYEE)
                            {
                                // The URL gets the suffix "loginEmpApp", and the WebPage callback
                                // passes its string result to ProcessSAMLResponse, which checks it
                                // for "finishok".
                                np.PushAsync(new WebPage(loginSetting.SamlUri + "loginEmpApp", WebContentType.html, (samlResponse) =>
                                {
                                    ProcessSAMLResponse(samlResponse);
                                }));
                            }
                            else if (MiddlewareRequest.AppType == AppType.MANAGER)
                            {
                                // Manager variant of the push above, using the suffix
                                // "loginManApp".
                                np.PushAsync(new WebPage(loginSetting.SamlUri + "loginManApp", WebContentType.html, (samlResponse) =>
                                {
                                    ProcessSAMLResponse(samlResponse);
                                }));
                            }
                        }
                    });

                }
                else
                {
                    // Password branch: any stored "SamlURL" is removed so an earlier SAML setting
                    // does not remain. The main page is then replaced with a new NavigationPage
                    // rooted at LoginPage, passing the typed e-mail and whether forgot-password is
                    // enabled.
                    Xamarin.Essentials.SecureStorage.Remove("SamlURL");
                    RemoveLoadingOverlayFromAction();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Replacing MainPage rather than pushing drops this page from the
                        // navigation stack. The bar colours come from the App start-screen values.
                        Application.Current.MainPage = new NavigationPage(new LoginPage(User.Text, loginSetting.IsForgotPasswordEnabled))
                        {
                            BarBackgroundColor = App.StartScreenBackground,
                            BarTextColor = App.StartScreenText

                        };
                    });
                }
            }
            catch (VersionException vex)
            {
                // The overlay is removed, and the message that VersionErrorMessage built, with its
                // placeholders already set, is shown.
                Device.BeginInvokeOnMainThread(() => Main.Children.Remove(loadingOverlay));
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, vex.DisplayMessage);
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => Main.Children.Remove(loadingOverlay));
                // A FlurlHttpException, which Flurl throws for failed HTTP calls, maps to a fixed
                // connection-error message with ids 31 and 32. Any other exception shows its own
                // Message text without a title.
                var message = ex is FlurlHttpException ? new Message { Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24 } : new Message { Text = ex.Message, ConfirmText = "OK", ConfirmTextId = 24 };
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message);
            }
        }

        /// <summary>
        /// Returns null when all three versions are present and each meets the minimum held in
        /// SessionHandling. Otherwise it returns a Message whose TextId selects a template. It has
        /// a side effect: the template's placeholders are written into Language before returning.
        /// </summary>
        private Message VersionErrorMessage()
        {
            // If any of the three versions is missing, no comparison is made. The codes of the
            // missing parts are joined into the error text instead. For example, a missing NORTAFEN and
            // Middleware version gives "55 57".
            if (MiddlewareRequest.MiddlewareInfo?.NORTAFENVersion == null || MiddlewareRequest.MiddlewareInfo?.ProgressVersion == null || MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion == null)
            {
                // Each code is appended with a trailing space except the Middleware one. So when
                // only the NORTAFEN and Progress versions are missing, the string ends with a
                // space.
                var versionErrorCode = "";
                if (MiddlewareRequest.MiddlewareInfo?.NORTAFENVersion == null)
                {
                    versionErrorCode += ((int)SMBErrorCode.MIDDLEWARE_NORTAFEN_VERSION_NULL).ToString() + " ";
                }
                if (MiddlewareRequest.MiddlewareInfo?.ProgressVersion == null)
                {
                    versionErrorCode += ((int)SMBErrorCode.MIDDLEWARE_PROGRESS_VERSION_NULL).ToString() + " ";
                }
                if (MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion == null)
                {
                    versionErrorCode += ((int)SMBErrorCode.MIDDLEWARE_MIDDLEWARE_VERSION_NULL).ToString();
                }
                // Placeholder 1 of text 201 receives the joined codes before the Message with
                // TextId 201 is returned.
                Language.UpdateParameterForTranslation(201, 1, versionErrorCode);
                return new Message { Title = "Fehler", TitleId = 25, Text = "Es besteht ein Problem mit Ihrer installierten NORTAFEN Version. Bitte wenden Sie sich an Ihren Systemadministrator. Error Code: {$1}", TextId = 201, ConfirmText = "OK", ConfirmTextId = 24 };
            }

            // All three checks are computed before any branch. Each compares the value in
            // MiddlewareInfo with the matching required version in SessionHandling.
            var isNORTAFENVersionAtLeast = MiddlewareRequest.CheckIfNORTAFENVersionIsAtLeast(SessionHandling.Instance.RequiredNORTAFENVersion);
            var isProgressVersionAtLeast = MiddlewareRequest.CheckIfProgressVersionIsAtLeast(SessionHandling.Instance.RequiredProgressVersion);
            var isMiddlewareVersionAtLeast = MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(SessionHandling.Instance.RequiredMiddlewareVersion);
            // The order of these checks matters. The three-way case comes first, then each pair,
            // then each single part, so the message always names exactly the parts that are too
            // old. For example, if NORTAFEN and Progress are too old but Middleware is not, the first
            // two checks fail and text 160 is used.
            if (!isNORTAFENVersionAtLeast && !isProgressVersionAtLeast && !isMiddlewareVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(175, 1, SessionHandling.Instance.RequiredNORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(175, 2, SessionHandling.Instance.RequiredProgressVersion.ToString());
                Language.UpdateParameterForTranslation(175, 3, SessionHandling.Instance.RequiredMiddlewareVersion.ToString());
                // The current values come from MiddlewareInfo. The null branch above has already
                // returned if any of them was missing, so they are all present here.
                Language.UpdateParameterForTranslation(175, 4, MiddlewareRequest.MiddlewareInfo?.NORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(175, 5, MiddlewareRequest.MiddlewareInfo?.ProgressVersion.ToString());
                Language.UpdateParameterForTranslation(175, 6, MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens NORTAFEN-Version {$1}, Progress-Version {$2} und Middleware-Version {$3} benötigt. Aktuell haben Sie NORTAFEN-Version {$4}, Progress-Version {$5} und Middleware-Version {$6}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 175, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            // Reached only when at least one check passed, so this branch means Progress is fine.
            // For example, with NORTAFEN and Middleware too old, text 176 gets required NORTAFEN,
            // required Middleware, current NORTAFEN and current Middleware in placeholders 1 to 4.
            if (!isNORTAFENVersionAtLeast && !isMiddlewareVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(176, 1, SessionHandling.Instance.RequiredNORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(176, 2, SessionHandling.Instance.RequiredMiddlewareVersion.ToString());
                Language.UpdateParameterForTranslation(176, 3, MiddlewareRequest.MiddlewareInfo?.NORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(176, 4, MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens NORTAFEN-Version {$1} und Middleware-Version {$2} benötigt. Aktuell haben Sie NORTAFEN-Version {$3} und Middleware-Version {$4}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 176, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            // Here NORTAFEN passed, and Progress and Middleware both failed; placeholders 1 and 2
            // get the required versions, and 3 and 4 get the current ones.
            if (!isProgressVersionAtLeast && !isMiddlewareVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(177, 1, SessionHandling.Instance.RequiredProgressVersion.ToString());
                Language.UpdateParameterForTranslation(177, 2, SessionHandling.Instance.RequiredMiddlewareVersion.ToString());
                Language.UpdateParameterForTranslation(177, 3, MiddlewareRequest.MiddlewareInfo?.ProgressVersion.ToString());
                Language.UpdateParameterForTranslation(177, 4, MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens Progress-Version {$1} und Middleware-Version {$2} benötigt. Aktuell haben Sie Progress-Version {$3} und Middleware-Version {$4}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 177, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            // Here Middleware passed and the other two failed, giving text 160.
            if (!isNORTAFENVersionAtLeast && !isProgressVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(160, 1, SessionHandling.Instance.RequiredNORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(160, 2, SessionHandling.Instance.RequiredProgressVersion.ToString());
                Language.UpdateParameterForTranslation(160, 3, MiddlewareRequest.MiddlewareInfo?.NORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(160, 4, MiddlewareRequest.MiddlewareInfo?.ProgressVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens NORTAFEN-Version {$1} und Progress-Version {$2} benötigt. Aktuell haben Sie NORTAFEN-Version {$3} und Progress-Version {$4}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 160, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            // By this point at most one check fails, so at most one of the three single-part
            // branches below runs; if none does, null is returned.
            if (!isNORTAFENVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(165, 1, SessionHandling.Instance.RequiredNORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(165, 2, MiddlewareRequest.MiddlewareInfo?.NORTAFENVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens NORTAFEN-Version {$1} benötigt. Aktuell haben Sie NORTAFEN-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 165, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            if (!isProgressVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(166, 1, SessionHandling.Instance.RequiredProgressVersion.ToString());
                Language.UpdateParameterForTranslation(166, 2, MiddlewareRequest.MiddlewareInfo?.ProgressVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens Progress-Version {$1} benötigt. Aktuell haben Sie Progress-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 166, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            if (!isMiddlewareVersionAtLeast)
            {
                Language.UpdateParameterForTranslation(174, 1, SessionHandling.Instance.RequiredMiddlewareVersion.ToString());
                Language.UpdateParameterForTranslation(174, 2, MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion.ToString());
                return new Message { Title = "Fehler", TitleId = 25, Text = "Für den Login wird mindestens Middleware-Version {$1} benötigt. Aktuell haben Sie Middleware-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 174, ConfirmText = "OK", ConfirmTextId = 24 };
            }
            // Null tells GetLogin that the versions are acceptable and the login can continue.
            return null;
        }

        /// <summary>
        /// Checks first that the overlay is a child of Main, so calling this when the overlay was
        /// never added does nothing. The removal itself is queued on the main thread.
        /// </summary>
        private void RemoveLoadingOverlayFromAction()
        {
            if (Main.Children.Contains(loadingOverlay))
            {
                Device.BeginInvokeOnMainThread(() => Main.Children.Remove(loadingOverlay));
            }

        }
        /// <summary>
        /// Handles the string returned by the SAML WebPage. Only a value containing "finishok"
        /// counts as success; anything else cancels with text 110.
        /// </summary>
        private async void ProcessSAMLResponse(string url)
        {
            if (url.Contains("finishok"))
            {
                try
                {
                    // A present, non-empty dpwrs parameter is required. If it is missing or empty,
                    // control falls through to CancelLogin with text 109.
                    var urlParameterPairs = SessionHandling.Instance.GetURLParameterPairs(url);
                    if (urlParameterPairs.ContainsKey("dpwrs") && urlParameterPairs["dpwrs"] != "")
                    {
                        var dpwrsValue = urlParameterPairs["dpwrs"];
                        // The dpwrs value and a Firebase token, taken from the platform
                        // IFirebaseTokenHandler through DependencyService, are sent to
                        // data/UserSettings.
                        var usup = new UserSettingUriParameter
                        {
                            Session = dpwrsValue,
                            FirebaseId = DependencyService.Get<Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler.IFirebaseTokenHandler>().GetFirebaseToken()
                        };
                        // The returned User replaces the LoggedOnUser that GetLogin created from
                        // the typed e-mail.
                        SessionHandling.Instance.LoggedOnUser = (await MiddlewareRequest.GetFromMiddleware<User>("data/UserSettings", usup)).Item1;
                        // Travel settings are fetched and the user is saved before the landing
                        // page is shown. An exception in any of these steps goes to the catch
                        // below, which clears the user.
                        await SessionHandling.Instance.FetchTravelSettings();
                        await SessionHandling.Instance.SaveLoggedOnUserAsync();
                        // The page switch is queued on the main thread, so the SaveLogin handling
                        // below can run before it actually happens.
                        Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = SessionHandling.Instance.LoggedInLandingPage());

                        // SaveLogin from the loaded settings decides whether the user's e-mail
                        // stays in secure storage or is deleted from it.
                        if (SessionHandling.Instance.LoggedOnUser.SaveLogin)
                        {
                            SessionHandling.Instance.SaveUserNameToSecureStorage(SessionHandling.Instance.LoggedOnUser.UserEMail);
                        }
                        else
                        {
                            SessionHandling.Instance.DeleteUserNameFromSecureStorage();
                        }
                        // Success returns here, so CancelLogin below runs only when dpwrs is
                        // missing or empty.
                        return;
                    }
                    CancelLogin("Es existiert kein Benutzer in NORTAFEN mit diesen Anmeldedaten", 109);
                }
                catch
                {
                    // Any failure while loading clears the user, shows text 111 on this page, and
                    // then replaces the main page with a new LoginMethodPage. Both steps run on
                    // the main thread in that order.
                    SessionHandling.Instance.LoggedOnUser = null;
                    var errorMessage = new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = "Fehler beim Laden der Benutzereinstellungen.",
                        TextId = 111,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
                        Application.Current.MainPage = new NavigationPage(new LoginMethodPage());
                    });
                }
            }
            else
            {
                CancelLogin("Der Benutzer konnte nicht bei Ihrem Identity-Provider eingeloggt werden.", 110);
            }
        }
        /// <summary>
        /// Clears the user and restarts login with a new page carrying the message. The new page's
        /// OnAppearing shows the message, because this page is replaced.
        /// </summary>
        private void CancelLogin(string message, int textId)
        {
            SessionHandling.Instance.LoggedOnUser = null;
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = new NavigationPage(new LoginMethodPage { ErrorMessageString = message, ErrorTextId = textId }));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // On Android the image of the User entry is reduced to 8 by 8.
            if(Device.RuntimePlatform == Device.Android)
            {
                User.ImageHeight = 8;
                User.ImageWidth = 8;
            }

            // Cleared each time the page appears, so VersionErrorMessage cannot use versions from
            // an earlier endpoint; GetLogin fills it again.
            MiddlewareRequest.MiddlewareInfo = null;
            if (!string.IsNullOrEmpty(ErrorMessageString))
            {
                Message errorMessage = new Message
                {
                    ConfirmText = "OK",
                    ConfirmTextId = 24,
                    Text = ErrorMessageString,
                    TextId = ErrorTextId,
                    Title = "Fehler",
                    TitleId = 25
                };
                // The message is queued on the main thread. The fields are cleared right after, so
                // appearing again does not repeat it.
                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage));
                ErrorMessageString = string.Empty;
                ErrorTextId = -1;
            }
            // The stored e-mail is reloaded only when the field already has text; an empty field
            // is left empty here.
            if (!string.IsNullOrEmpty(User.Text))
            {
                LoadUserNameFromSecureStorage();
            }
        }
        /// <summary>
        /// Reads "login.user_name" from secure storage. A null result leaves the field unchanged,
        /// and any exception clears it. Because the method is async void, callers do not wait for
        /// it.
        /// </summary>
        private async void LoadUserNameFromSecureStorage()
        {
            try
            {
                var email = await SecureStorage.GetAsync("login.user_name");
                if (email != null)
                {
                    User.Text = email;
                }
            }
            catch (Exception)
            {
                User.Text = "";
            }
        }
    }
}
