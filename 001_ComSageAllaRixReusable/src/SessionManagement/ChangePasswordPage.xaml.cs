/*
 * Lets a user change their password, or set a new one with a security token, while showing live
 * feedback on which password criteria the new value meets. The constructor wires the three entry
 * fields to EvaluatePassword and starts LoadSettings without waiting for it. LoadSettings fetches
 * the policy, then on the main thread builds the criteria rows through LoadConditions and
 * AddDynamicCondition and runs a first evaluation. EvaluatePassword stores its verdict in
 * areConditionsSatisfied, which ButtonSetPasswordClicked checks before posting the change to the
 * middleware.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Com.Sage.AllaRix.Reusable.SessionManagement.PasswordManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Com.Sage.AllaRix.Reusable.SessionManagement {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage {
        /// <summary>
        /// When non-null, this name identifies the user for both the settings load and the request
        /// body; when null, the logged-on user's session and e-mail are used for loading.
        /// </summary>
        private readonly string userName;
        /// <summary>
        /// Switches the first entry between current password and security token, changing its
        /// placeholder, the page title and which request fields are sent.
        /// </summary>
        private readonly bool isTokenPage;

        /// <summary>
        /// Stays zero until LoadSettings copies the policy value, so any length passes the length
        /// check before then.
        /// </summary>
        private int MinPasswordLength;

        /// <summary>
        /// Criterion images: ImageChecked marks a met criterion, ImageUnchecked an unmet one while
        /// too few are met, and ImageUncheckedOptional an unmet one once enough others are met.
        /// </summary>
        private readonly ImageSource ImageUnchecked = new FileImageSource() { File = "pw_criteria_not_satisfied.png" };
        private readonly ImageSource ImageChecked = new FileImageSource() { File = "pw_criteria_satisfied.png" };
        private readonly ImageSource ImageUncheckedOptional = new FileImageSource() { File = "pw_criteria_ignored.png" };
        private readonly ImageSource ImageCheckboxUnchecked = new FileImageSource() { File = AppCommons.App.UncheckedImage };
        private readonly ImageSource ImageCheckboxChecked = new FileImageSource() { File = AppCommons.App.CheckedImage };

        /// <summary>
        /// Runs after the server answers "ok"; the constructor sets it to pop this page, and
        /// callers may replace it.
        /// </summary>
        public Action PasswordSetAction { get; set; }

        /// <summary>
        /// Number of criteria the new password must meet; starts at 3 and is overwritten by the
        /// policy's CategoryCount.
        /// </summary>
        private int MinimumRequirementsForSatisfaction = 3;

        /// <summary>
        /// OldPassword.IsPassword acts as the shared toggle state, so all three fields are always
        /// masked or shown together, and the checkbox image follows.
        /// </summary>
        private void ToggleCharacterVisible(object sender, EventArgs args) {
            if (OldPassword.IsPassword) {
                OldPassword.IsPassword = false;
                NewPassword.IsPassword = false;
                NewPasswordRepeat.IsPassword = false;
                CharacterVisibleImage.Source = ImageCheckboxChecked;
            } else {
                OldPassword.IsPassword = true;
                NewPassword.IsPassword = true;
                NewPasswordRepeat.IsPassword = true;
                CharacterVisibleImage.Source = ImageCheckboxUnchecked;
            }
        }

        /// <summary>
        /// Verdict of the last EvaluatePassword run; it keeps its initial true until that first
        /// run.
        /// </summary>
        private bool areConditionsSatisfied = true;

        /// <summary>
        /// Filled only by AddDynamicCondition calls that pass a test, in the same order as the rows
        /// added to PasswordConditionsStackLayout.
        /// </summary>
        private readonly List<PasswordCondition> Conditions = new List<PasswordCondition>();

        private delegate bool Condition(string oldPassword, string newPassword, string repeatedPassword);

        /// <summary>
        /// Ties one criterion test to the image and label that display it; Success caches the
        /// latest result so the painting pass can run after all criteria are counted.
        /// </summary>
        private class PasswordCondition {
            public string DebugInfo;
            public Condition Condition;
            public Image AffectedImage;
            public Label AffectedLabel;
            public bool Success;
        }

        public ChangePasswordPage(string userName = null, bool isTokenPage = false) {
            // Keeps the page content inside the safe area on iOS.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            InitializeComponent();
            
            this.PasswordSetAction = () => this.Navigation.PopAsync();
            CharacterVisibleImage.Source = ImageCheckboxUnchecked;

            this.isTokenPage = isTokenPage;
            this.userName = userName;

            // With a token, the first entry collects the security token instead of the current
            // password.
            if (isTokenPage) {
                OldPassword.Placeholder = "Sicherheitstoken eingeben";
                OldPassword.TranslationId = 294;
                this.Title = Language.GetTextById(10016, "Passwort vergessen");
            } else {
                OldPassword.Placeholder = "aktuelles Passwort eingeben";
                OldPassword.TranslationId = 285;
                this.Title = Language.GetTextById(249, "Passwort ändern");
            }

            if (Device.RuntimePlatform == Device.Android) {
                OldPassword.ImageHeight = 8;
                OldPassword.ImageWidth = 8;
                NewPassword.ImageHeight = 8;
                NewPassword.ImageWidth = 8;
                NewPasswordRepeat.ImageHeight = 8;
                NewPasswordRepeat.ImageWidth = 8;
            }

            // Every keystroke in any field re-runs the evaluation, so error labels and criteria
            // rows update live.
            OldPassword.TextChanged += EvaluatePassword;
            NewPassword.TextChanged += EvaluatePassword;
            NewPasswordRepeat.TextChanged += EvaluatePassword;

            // Not awaited, so the criteria rows and info text appear only after the settings
            // request finishes.
            LoadSettings();
        }

        private async void LoadSettings() {
            UserAsUriParameter userAsUriParameter = new UserAsUriParameter();

            // A given user name is sent alone; otherwise the logged-on user's session and e-mail
            // are sent.
            if (userName != null) {
                userAsUriParameter.User = userName;
            } else {
                userAsUriParameter.Session = SessionHandling.Instance.LoggedOnUser.UserSession;
                userAsUriParameter.User = SessionHandling.Instance.LoggedOnUser.UserEMail;
            }

            try {
                PasswordSetting passwordSetting = await PasswordManagement.PasswordManager.LoadSettings(userAsUriParameter);

                MinPasswordLength = passwordSetting.MinimumCharacterCount;
                // With CategoryCount 3 and the four criteria from LoadConditions, the user must
                // meet any 3 of 4.
                MinimumRequirementsForSatisfaction = passwordSetting.CategoryCount;

                Device.BeginInvokeOnMainThread(() => {
                    // UI changes run on the main thread because the code after the await may
                    // continue elsewhere.
                    LoadConditions();

                    // Translation parameters 1 and 2 of text 284 are set before the text is
                    // fetched, e.g. 3 and 4 for "3 of 4 criteria".
                    Language.UpdateParameterForTranslation(284, 1, MinimumRequirementsForSatisfaction.ToString() ?? "");
                    Language.UpdateParameterForTranslation(284, 2, Conditions.Count.ToString() ?? "");

                    PasswordInfoLabel.Text = Language.GetTextById(284, $"Dein Passwort muss {MinimumRequirementsForSatisfaction} von {Conditions.Count} Kriterien erfüllen");
                    PasswordInfoLabel.TextId = 284;

                    // Hack: Nachricht anzeigen und Fehlermeldung setzen...
                    EvaluatePassword(null, null);
                });
            } catch (Exception exception) {
                // The alert is awaited so the logout happens only after the user dismisses the
                // error.
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(Language.GetTextById(249, "Passwort ändern"), exception.Message, Language.GetTextById(24, "OK"));
                    SessionHandling.Instance.LogOutAndReturnToLogin(true);
                });
            }
        }

        /// <summary>
        /// Each lookahead pattern matches if the character class appears anywhere in the new
        /// password. Because \W is any non-word character, a space or '!' counts as special but '_'
        /// does not, so "Abc_12" meets lowercase, uppercase and digit, but not the
        /// special-character criterion.
        /// </summary>
        private void LoadConditions() {
            Language.UpdateParameterForTranslation(290, 1, MinPasswordLength.ToString() ?? "");
            PasswordLenghtErrorDisplay.TextId = 290;
            // The "{$1}" placeholder goes with TextId 290, whose parameter 1 was just set to the
            // minimum length.
            PasswordLenghtErrorDisplay.Text = "Mindestens {$1} Zeichen";

            AddDynamicCondition("Kleinbuchstaben", 279, (oldPassword, newPassword, repeatedPassword) => Regex.IsMatch(newPassword, "(?=.*[a-z])"));
            AddDynamicCondition("Großbuchstaben", 280, (oldPassword, newPassword, repeatedPassword) => Regex.IsMatch(newPassword, "(?=.*[A-Z])"));
            AddDynamicCondition("Mindestens eine Zahl", 281, (oldPassword, newPassword, repeatedPassword) => Regex.IsMatch(newPassword, "(?=.*\\d)"));
            AddDynamicCondition("Mindestens ein Sonderzeichen", 282, (oldPassword, newPassword, repeatedPassword) => Regex.IsMatch(newPassword, "(?=.*\\W)"));
        }

        /// <summary>
        /// Runs in two passes because how an unmet row is drawn depends on the total count. Example
        /// with 3 required: "Abcdefg1" meets lowercase, uppercase and digit, so the
        /// special-character row gets the ignored image and faded text instead of the red not-met
        /// style.
        /// </summary>
        private void EvaluatePassword(object sender, TextChangedEventArgs e) {
            // Null texts become empty strings, so the conditions and length check never see null.
            string oldPassword = OldPassword.Text ?? "";
            string newPassword = NewPassword.Text ?? "";
            string repeatedPassword = NewPasswordRepeat.Text ?? "";

            int successfullConditions = 0;

            bool enoughCharactersProvided = newPassword.Length >= MinPasswordLength;
            // Two empty fields compare equal, so the mismatch label stays hidden until the user
            // types.
            bool passwordRepeatIsCorrect = (newPassword == repeatedPassword);
            bool overAllSuccess = passwordRepeatIsCorrect && enoughCharactersProvided;

            PasswordDifferentErrorDisplay.Opacity = passwordRepeatIsCorrect ? 0 : 100;
            PasswordLenghtErrorDisplay.Opacity = enoughCharactersProvided ? 0 : 100;

            for (int i = 0; i < Conditions.Count; i++) {
                PasswordCondition passwordCondition = Conditions[i];

                bool conditionSatisfied = passwordCondition.Condition(oldPassword, newPassword, repeatedPassword);
                passwordCondition.Success = conditionSatisfied;

                if (conditionSatisfied) {
                    successfullConditions++;
                }
            }

            foreach (PasswordCondition passwordCondition in Conditions) {
                passwordCondition.AffectedImage.HeightRequest = 25;
                passwordCondition.AffectedImage.Source = passwordCondition.Success ? ImageChecked : (successfullConditions >= MinimumRequirementsForSatisfaction) ? ImageUncheckedOptional : ImageUnchecked;
                passwordCondition.AffectedLabel.TextColor = passwordCondition.Success ? AppCommons.App.LoginOK : (successfullConditions >= MinimumRequirementsForSatisfaction) ? AppCommons.App.FadedText : AppCommons.App.LoginNOK;
            }

            // Needs enough criteria, enough characters and a matching repeat; the old password or
            // token is not checked here.
            areConditionsSatisfied = (successfullConditions >= MinimumRequirementsForSatisfaction) && overAllSuccess;
        }

        /// <summary>
        /// Always adds an image and label row to the layout, but registers it for evaluation only
        /// when a test is given, so a null test leaves a static row whose image has no source.
        /// </summary>
        private void AddDynamicCondition(string text, int textId, Condition condition = null) {
            StackLayout newStackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            Image newImage = new Image();
            AutoTranslationLabel label = new AutoTranslationLabel { Text = text, TextId = textId, VerticalOptions = LayoutOptions.Center };

            newStackLayout.Children.Add(newImage);
            newStackLayout.Children.Add(label);
            PasswordConditionsStackLayout.Children.Add(newStackLayout);

            if (condition != null) {
                PasswordCondition passwordCondition = new PasswordCondition() {
                    DebugInfo = text,
                    Condition = condition,
                    AffectedImage = newImage,
                    AffectedLabel = label
                };

                Conditions.Add(passwordCondition);
            }
        }

        private async void ButtonSetPasswordClicked(object sender, EventArgs e) {
            // Compares the raw Text values again rather than trusting the cached verdict alone.
            if (NewPassword.Text != NewPasswordRepeat.Text) {
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert(Language.GetTextById(249, "Passwort ändern"), Language.GetTextById(295, "Ihr neues Passwort stimmt nicht mit dem bestätigten Passwort überein"), Language.GetTextById(24, "OK"));
                });

                return;
            }

            if (!areConditionsSatisfied) {
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert(Language.GetTextById(249, "Passwort ändern"), Language.GetTextById(296, "Ihr neues Passwort erfüllt nicht die erforderlichen Kriterien"), Language.GetTextById(24, "OK"));
                });

                return;
            }

            try {
                // User carries userName as given, which is null when the page was opened for the
                // logged-on user.
                ChangePasswordRequestBody changePasswordRequestBody = new ChangePasswordRequestBody() {
                    User = userName,
                    NewPassword = NewPassword.Text,
                    NewPasswordRepeat = NewPasswordRepeat.Text
                };

                // The token path sends the token instead of a session and old password.
                if (isTokenPage) {
                    changePasswordRequestBody.Token = OldPassword.Text;
                } else {
                    changePasswordRequestBody.Session = SessionHandling.Instance.LoggedOnUser.UserSession;
                    changePasswordRequestBody.OldPassword = OldPassword.Text;
                }

                (StatusResponse response, HttpStatusCode _) = await MiddlewareRequest.PostToMiddleware<StatusResponse>("password/password", changePasswordRequestBody, true);

                // The server message is shown first; "ok" then runs PasswordSetAction, "logout"
                // ends the session, and any other status leaves the user on the page.
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(Language.GetTextById(249, "Passwort ändern"), response.Message, Language.GetTextById(24, "OK"));
                    
                    if (response.Status == "ok") {
                        PasswordSetAction?.Invoke();
                    } else if (response.Status == "logout") {
                        SessionHandling.Instance.LogOutAndReturnToLogin(true);
                    }
                });

            } catch (Exception exception) {
                // Failures while building or posting the request only show the message and keep
                // the page open for another try.
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert(Language.GetTextById(249, "Passwort ändern"), exception.Message, Language.GetTextById(24, "OK"));
                });
            }
        }
    }
}
