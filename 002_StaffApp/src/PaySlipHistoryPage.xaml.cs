/*
 * Shows the logged-on user's payslips as a pull-to-refresh list of month and year rows, and opens
 * the one the user picks, asking for a password first when the row is marked as protected. Each
 * time the page appears, it checks the server version against 1.4.2. If the server is too old, the
 * page pops itself. Otherwise it requests the history, turns each returned item into a PaySlip row
 * and shows either the list or a placeholder built from server messages. A chosen row is turned
 * into a parameter model and passed, with any password, to PaySlipProvider. Failures go through
 * ErrorAction, which hides the busy indicators, shows a message and, for some XHR errors, logs the
 * user out once the message is confirmed.
 */
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using System;
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.Models.PaySlip;
using StaffApp.Payslip;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Acr.UserDialogs;
using StaffApp.DataObjects;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using System.Net;
using System.Linq;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaySlipHistoryPage : RefreshingPage
    {
        /// <summary>
        /// Loads and shows a single payslip. OnAppearing replaces it with an instance wired to this
        /// page's layout, overlay and ErrorAction, so any selection made before the first
        /// appearance goes through the constructor's instance, which has only Url set.
        /// </summary>
        private PaySlipProvider paySlipProvider;
        /// <summary>
        /// Assigned only in OnAppearing, when the page pops itself off a navigation stack.
        /// </summary>
        public Xamarin.Forms.NavigationPage NavigationPage;
        public StandardListView StandardListView { get; set; }

        /// <summary>
        /// Endpoint for loading one payslip, handed to PaySlipProvider; the history list is fetched
        /// from a different path in GetData.
        /// </summary>
        protected string url = "documents/payslipByMonthAndYear";
        /// <summary>
        /// If the server version is below this, OnAppearing leaves the page instead of loading
        /// data.
        /// </summary>
        protected Version neededMiddlewareVersion = new Version(1, 4, 2);
        /// <summary>
        /// Created with empty text and handed to the provider; ErrorAction removes it from Main if
        /// it is still attached.
        /// </summary>
        private readonly Com.Sage.AllaRix.Reusable.XamarinExtentions.LoadingOverlay loadingOverlay = new Com.Sage.AllaRix.Reusable.XamarinExtentions.LoadingOverlay("");

        public PaySlipHistoryPage()
        {
            // Keeps content inside the iOS safe area; the call targets iOS only.
            Page.SetUseSafeArea(On<iOS>(), true);
            InitializeComponent();

            // The list is built in code and added to MainLayout, which ShowPayslips checks before
            // it switches to the placeholder.
            StandardListView = new StandardListView
            {
                HasInfoToTheRightSubtitle = false,
                HasSubtitle = true,
                HasSubtitleLineTwo = false
            };

            StandardListView.ItemSelected += OnItemSelected;
            StandardListView.IsPullToRefreshEnabled = true;
            // Pull-to-refresh goes through the same reload path as OnAppearing.
            StandardListView.Refreshing += RefreshListItems;
            StandardListView.Margin = new Thickness(0, 0, 0, 0);
            MainLayout.Children.Add(StandardListView);
            paySlipProvider = new PaySlipProvider { Url = this.url };
        }

        /// <summary>
        /// Session uses null-conditional access, so it is null when no user is logged on. Count is
        /// copied from the row, but OnReceivedPayslips never sets it, so rows from the history
        /// carry PaySlip's default Count.
        /// </summary>
        private PaySlipHistoryParameterModel FillItemParameter(PaySlip payslip)
        {
            return new PaySlipHistoryParameterModel { Session = SessionHandling.Instance?.LoggedOnUser?.UserSession, Year = payslip.Year, Month = payslip.Month, Count = payslip.Count };
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The type pattern skips the null selection raised by the reset below; clearing the
            // selection lets the same row be tapped again.
            if (e.SelectedItem is PaySlip item)
            {
                ((Xamarin.Forms.ListView)sender).SelectedItem = null;
                PaySlipHistoryParameterModel parameter = FillItemParameter(item);

                // Pwd holds the server's IsPasswordProtected value as a string; only an exact
                // lowercase "yes" asks for a password, and any other value loads directly.
                if ("yes" == item.Pwd)
                {
                    // Prompt texts are looked up by id, with the given text as fallback.
                    PromptConfig config = new PromptConfig
                    {
                        Message = " " + Language.GetTextById(90, "Passworteingabe"),
                        Placeholder = " " + Language.GetTextById(91, "Passwort"),
                        InputType = InputType.Password,
                        IsCancellable = true,
                        CancelText = Language.GetTextById(48, "Abbrechen"),
                        OkText = Language.GetTextById(92, "Weiter"),
                        OnAction = (result) =>
                        {
                            // Cancelling does nothing; pressing OK with an empty field still
                            // passes that value on as the password.
                            if (result.Ok)
                            {
                                paySlipProvider.LoadAndShowPayslip(parameter, result.Value);
                            }
                        }
                    };

                    // Returns without waiting; the payslip loads later, inside OnAction.
                    UserDialogs.Instance.Prompt(config);
                }
                else
                {
                    // Unprotected payslips are requested with a null password.
                    paySlipProvider.LoadAndShowPayslip(parameter, null);
                }
            }
        }

        protected override void OnAppearing()
        {
            Logger.Debug(".OnAppearing() called");

            Message message = new Message
            {
                Title = null,
                Text = "This functionality needs higher Sage NORTAFEN Middleware Version",
                TextId = 74,
                ConfirmText = "OK",
                ConfirmTextId = 24,

            };

            // The message is handed to the check so it can be shown when the version is too low.
            bool isMiddlewareCompatible = MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(neededMiddlewareVersion, this, message);

            if (isMiddlewareCompatible)
            {
                RefreshListItems();

            }
            else
            {
                // The page pops itself only when its parent is a NavigationPage; otherwise it
                // stays open without loading anything.
                if (Parent is Xamarin.Forms.NavigationPage navPage)
                {
                    NavigationPage = navPage;
                    navPage.PopAsync();
                }
            }
            // Rebuilt on every appearance so the provider picks up the current Parent; this runs
            // after the refresh has started.
            paySlipProvider = new PaySlipProvider { Main = Main, ErrorAction = ErrorAction, Overlay = loadingOverlay, Parent = Parent, DisplayingPage = this, Url = url };
        }

		/// <summary>
		/// GetData is async void, so base.RefreshLists runs as soon as GetData reaches its first
		/// await, not after the data arrives.
		/// </summary>
		public override void RefreshLists()
        {
            GetData();
            base.RefreshLists();
        }
        /// <summary>
        /// The optional arguments let this serve both as the Refreshing handler and as a direct
        /// call.
        /// </summary>
        public void RefreshListItems(object sender = null, EventArgs e = null)
        {
            Logger.Debug("Refresh List Items called");
            GetData();
            // These run once GetData yields at its await, so the spinners stop before the response
            // is shown.
            StandardListView.EndRefresh();
            EmptyView.EndRefresh();
        }
        /// <summary>
        /// Callers cannot await this method, so every exception must be handled inside; the catch
        /// routes them to the UI.
        /// </summary>
        public virtual async void GetData()
        {
            Logger.Debug("Get Data called");

            try
            {
                // LoggedOnUser is dereferenced without a null check; if no user is logged on, the
                // resulting exception reaches the catch below and goes to ErrorAction.
                var paySlipParameter = new PaySlipHistoryParameterModel { Session = SessionHandling.Instance.LoggedOnUser.UserSession, Year="0" };
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<PaySlipHistoryResponseModel>("documents/paySlipHistory", paySlipParameter);
                if (responseStatus == HttpStatusCode.OK)
                {
                    OnReceivedPayslips(responseModel);
                }
                else
                {
                    // Turns a non-OK status into an exception so it takes the error path. Its text
                    // starts with "Failed middleware", which the catch and ErrorAction match
                    // without regard to case and replace with the fixed connection message.
                    throw new Exception($"Failed middleware request {"documents/paySlipHistory"} [{responseStatus}]");
                }
			}
            catch (Exception e)
            {
                Logger.Error(e);
                // Invalid-credential errors are shown here on the main thread without
                // ErrorAction's logout callback; all other errors go to ErrorAction.
                if (e is InvalidUserOrPasswordException)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Message errMsg;
                        // The raw exception text is shown unless it starts with "Failed
                        // Middleware" in any case or is a Flurl HTTP exception; in those cases the
                        // fixed connection text is used.
                        if (!e.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) && !(e is Flurl.Http.FlurlHttpException))
                        {
                            errMsg = new Message
                            {
                                Title = "Verbindungsfehler",
                                TitleId = 31,
                                Text = e.Message,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            };
                        }
                        else
                        {
                            errMsg = new Message
                            {
                                Title = "Verbindungsfehler",
                                TitleId = 31,
                                Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                                TextId = 32,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            };
                        }
                        
                        // Nothing is shown if another message is already on screen.
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errMsg);
                    });
                }
                else
                {
                    ErrorAction(e);
                }
            }
		}


		/// <summary>
		/// Runs after the await in GetData, so its UI work is posted to the main thread.
		/// </summary>
		private void OnReceivedPayslips(PaySlipHistoryResponseModel model)
        {
            try
            {
                List<PaySlip> payslips = new List<PaySlip>();

                // A null list leaves payslips empty, which leads ShowPayslips to the placeholder.
                if (model.PaySlips != null)
                {
                    foreach (PaySlipItem p in model.PaySlips)
                    {
                        // Only Year, Month, Pwd and Subtitle are filled; Year and Month become
                        // strings for the parameter model.
                        PaySlip ps = new PaySlip
                        {
                            Year = p.Year.ToString(),
                            Month = p.Month.ToString(),
                            Pwd = p.IsPasswordProtected,
                            Subtitle = p.Created
                        };
                        payslips.Add(ps);
                    }
                }

                Device.BeginInvokeOnMainThread(() => ShowPayslips(model, payslips));
            }
            catch (Exception e)
            {
                Logger.Error(e);
                ErrorAction(e);
            }
        }

        /// <summary>
        /// Takes the annual response type and reads its PayslipMessages array; the overload below
        /// reads a Messages list instead.
        /// </summary>
        protected void ShowPayslips(AnnualPaySlipHistoryResponseModel model, List<PaySlip> payslips)
        {
            if (payslips.Count > 0)
            {
                MainLayout.BackgroundColor = App.Blank;

                EmptyView.IsVisible = false;
                StandardListView.IsVisible = true;

                // The template and items are set in a further main-thread post, after the
                // visibility switch.
                Device.BeginInvokeOnMainThread(() =>
                {
                    StandardListView.InitItemTemplate();

                    StandardListView.ItemsSource = payslips;
                });
            }
            else
            {
                // The placeholder is shown only while the list is part of MainLayout, which the
                // constructor ensures.
                if (MainLayout.Children.Contains(StandardListView))
                {
                    MainLayout.BackgroundColor = App.AccentedBackground;

                    PlaceholderItem placeholderItem = new PlaceholderItem
                    {
                        Image = EmptyListPictureProvider.GetPicture(),
                        Text = Language.GetTextById(80, "Sie haben noch keine Nettozettel."),
                        TextId = 80
                    };

                    // Server messages are appended after the default text, one per line: with
                    // messages A and B the text becomes the default text, then A, then B, on three
                    // lines.
                    if (model.PayslipMessages?.Length > 0)
                    {
                        foreach (AnnualPaySlipMessage message in model.PayslipMessages)
                        {
                            placeholderItem.Text = string.IsNullOrEmpty(placeholderItem.Text) ? message.Message : placeholderItem.Text + "\n" + message.Message;
                        }
                        placeholderItem.TextId = -1;
                    }

                    EmptyView.ItemsSource = new List<PlaceholderItem> { placeholderItem };

                    StandardListView.IsVisible = false;
                    EmptyView.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the overload above, but reads the Messages list of a history response
        /// through its Count.
        /// </summary>
        protected void ShowPayslips(PaySlipHistoryResponseModel model, List<PaySlip> payslips)
        {
            if (payslips.Count > 0)
            {
                MainLayout.BackgroundColor = App.Blank;

                EmptyView.IsVisible = false;
                StandardListView.IsVisible = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    StandardListView.InitItemTemplate();

                    StandardListView.ItemsSource = payslips;
                });
            }
            else
            {
                if (MainLayout.Children.Contains(StandardListView))
                {
                    MainLayout.BackgroundColor = App.AccentedBackground;

                    PlaceholderItem placeholderItem = new PlaceholderItem
                    {
                        Image = EmptyListPictureProvider.GetPicture(),
                        Text = Language.GetTextById(80, "Sie haben noch keine Nettozettel."),
                        TextId = 80
                    };

                    if (model.Messages?.Count > 0)
                    {
                        foreach (AnnualPaySlipMessage message in model.Messages)
                        {
                            placeholderItem.Text = string.IsNullOrEmpty(placeholderItem.Text) ? message.Message : placeholderItem.Text + "\n" + message.Message;
                        }
                        placeholderItem.TextId = -1;
                    }

                    EmptyView.ItemsSource = new List<PlaceholderItem> { placeholderItem };

                    StandardListView.IsVisible = false;
                    EmptyView.IsVisible = true;
                }
            }
        }
        /// <summary>
        /// Callable from any thread: the UI changes are posted to the main thread, and the dialog
        /// is posted separately after them.
        /// </summary>
        protected void ErrorAction(Exception ex)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;

                if (Main.Children.Contains(loadingOverlay))
                {
                    Main.Children.Remove(loadingOverlay);
                }
            });

            Action callback = null;

            // Every XHRErrorException except the JSON-or-backend code sets a callback that logs
            // the user out and returns to login after the message is confirmed.
            if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
            {
                callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
            }

            Message msg;

            // Text that does not start with "Failed Middleware" in any case is shown as is;
            // otherwise the fixed connection message replaces it.
            if (!ex.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                msg = new Message
                {
                    Title = "Fehler",
                    TitleId = 25,
                    Text = ex.Message,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
            }
            else
            {
                msg = new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                    TextId = 32,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
            }

            // The message is skipped if another one is already showing, and then the logout
            // callback does not run either.
            Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, msg, callback));
        }
    }
}
