/*
 * Gates the signed-in session behind a device biometric check, logging the user out when the check
 * cannot be completed. AuthenticateIfNeeded checks the logged-on user's flag and either calls
 * Authenticate or runs the caller's action directly. Authenticate can push a BlankPage onto the
 * given navigation page to hide its content, then queues the prompt on the main thread. Success
 * pops that page, or runs the default action when no page was given. Every failure path ends in
 * LogOutAndReturnToLogin(true), and most also show an error message first.
 */
using System;
using System.Threading;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.SessionManagement
{
    public static class Biometrics
    {
        /// <summary>
        /// Only set on iOS. While it is set, the next Authenticate call clears it and returns
        /// without prompting.
        /// </summary>
        private static bool isAuthenticationRunning = false;
        public static void AuthenticateIfNeeded(NavigationPage navigationPage = null, System.Action successAction = null)
        {
            // With no session instance or no logged-on user, this falls to the else branch, so the
            // action runs without any biometric prompt.
            if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.IsBiometricCheckNeeded)
            {
                Authenticate(navigationPage, successAction);
            } else
            {
                successAction?.Invoke();
            }
        }
        public static void Authenticate(NavigationPage navigationPage = null, System.Action defaultSuccessAction = null)
        {
            if (isAuthenticationRunning)
            {
                isAuthenticationRunning = false;
                return;
            }
            // When a navigation page is supplied, success only pops the BlankPage pushed below and
            // never invokes defaultSuccessAction. The default action runs only when no page is
            // given.
            System.Action successAction = delegate
            {
                if (navigationPage != null)
                {
                    navigationPage?.PopAsync();
                }
                else
                {
                    defaultSuccessAction?.Invoke();
                }
            };
            // Used when biometrics are unavailable or none are enrolled. The message is shown
            // first and the logout is requested immediately afterwards, without waiting for the
            // user to confirm.
            System.Action biometricsErrorAction = delegate
            {
                Message errorMessage = new Message
                {
                    TitleId = 381,
                    Title = "Biometrics Error",
                    TextId = 382,
                    Text = "No registered biometrics available. You have been logged out due to security reasons.",
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                    navigationPage,
                    errorMessage
                );
                // Log Out
                SessionHandling.Instance.LogOutAndReturnToLogin(true);
            };
            // Same display-then-logout flow as above, but the caller supplies the text id and
            // fallback text.
            System.Action<int, string> biometricsCustomErrorAction = delegate (int textId, string text)
            {
                Message errorMessage = new Message
                {
                    TitleId = 381,
                    Title = "Biometrics Error",
                    TextId = textId,
                    Text = text,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                    navigationPage,
                    errorMessage
                );
                // Log Out
                SessionHandling.Instance.LogOutAndReturnToLogin(true);
            };
            try
            {
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    isAuthenticationRunning = true;
                }
                // The BlankPage covers the current screen until the prompt succeeds. On failure it
                // is not popped here, since the logout replaces the navigation anyway.
                navigationPage?.PushAsync(new BlankPage());
                // The try block only covers this synchronous setup. The queued lambda runs later,
                // so exceptions thrown inside it are not caught by the catch below.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await CrossFingerprint.Current.IsAvailableAsync(true))
                    {
                        var request = new AuthenticationRequestConfiguration(
                            Language.GetTextById(298, "Identitätsprüfung"),
                            Language.GetTextById(297, "Bitte bestätigen Sie Ihre Identität mittels Fingerabdruck oder Gesichtsscan. Wenn Sie die Identifizierung abbrechen, werden Sie abgemeldet.")
                        );
                        FingerprintAuthenticationResult authenticationResult = await CrossFingerprint.Current.AuthenticateAsync(request, CancellationToken.None);
                        if (authenticationResult.Authenticated)
                        {
                            successAction();
                        }
                        else if (authenticationResult.Status == FingerprintAuthenticationResultStatus.NotAvailable)
                        {
                            Logger.Info("(iOS) no fingerprint is enrolled");
                            biometricsErrorAction();
                        }
                        else if (authenticationResult.Status == FingerprintAuthenticationResultStatus.FallbackRequested)
                        {
                            Logger.Info("(iOS) user chooses to not do fingerprint");
                            SessionHandling.Instance.LogOutAndReturnToLogin(true);
                        } else
                        {
                            Logger.Info("not allowed");
                            biometricsCustomErrorAction(
                                389,
                                "There was an error authenticating using biometrics. Please try again."
                            );
                        }
                    }
                    else
                    {
                        Logger.Info("not available");
                        biometricsErrorAction();
                    }
                });
            }
            catch
            {
                Logger.Debug("UpdateFirebaseToken was not executed");
            }
        }
    }
}
