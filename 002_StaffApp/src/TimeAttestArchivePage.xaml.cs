/*
 * Shows the logged-on user's archive of time attestations, fetched from the middleware, as a list,
 * and opens PDF entries through a DocumentProvider. The constructor builds the list view, wires
 * row selection and pull-to-refresh, and adds it to MainLayout. Each appearance reloads the data
 * and rebuilds the provider with this page's overlay and ErrorAction. GetData maps the response
 * into list elements and, on the main thread, shows either the list or EmptyView, reporting
 * failures in a dialog. Selecting a PDF row sends the session and document number to the provider.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.DataObjects;
using StaffApp.Models.Time;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeAttestArchivePage : RefreshingPage
    {
        public StandardListView StandardListView { get; set; }
        /// <summary>
        /// Relative document path given to both DocumentProvider instances; the archive list itself
        /// comes from a different path, time/TimeAttestArchive.
        /// </summary>
        protected string url = "documents/TimeAttestFile";
        private readonly LoadingOverlay loadingOverlay = new LoadingOverlay("");
        /// <summary>
        /// The constructor sets only Url and Title on this provider, and OnAppearing replaces it
        /// with one that has the page context set, so a selection handled before the first
        /// appearance would use the bare instance.
        /// </summary>
        private DocumentProvider timeAtttestProvider;

        public TimeAttestArchivePage()
        {
            // Keeps the page content inside the iOS safe area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Title = Language.GetTextById(383, "Meine Zeitnachweise");
            InitializeComponent();

            // Each row shows a title and one subtitle line; the right-side info and a second
            // subtitle line are turned off.
            StandardListView = new StandardListView()
            {
                HasInfoToTheRightSubtitle = false,
                HasSubtitle = true,
                HasSubtitleLineTwo = false
            };

            StandardListView.ItemSelected += OnItemSelected;
            StandardListView.IsPullToRefreshEnabled = true;
            // RefreshListItems takes optional sender and args, so it serves both as this event
            // handler and as a direct call.
            StandardListView.Refreshing += RefreshListItems;
            StandardListView.Margin = new Thickness(0, 0, 0, 0);
            MainLayout.Children.Add(StandardListView);

            timeAtttestProvider = new DocumentProvider
            {
                Url = url,
                Title = Language.GetTextById(388, "Zeitnachweis")
            };

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The fetch starts before the provider is rebuilt below, but it is async, so its
            // results arrive later.
            RefreshListItems();

            // Rebuilt on every appearance, so Parent and Main are read at that time rather than in
            // the constructor.
            timeAtttestProvider = new DocumentProvider
            {
                Main = Main,
                ErrorAction = ErrorAction,
                Overlay = loadingOverlay,
                Parent = Parent,
                DisplayingPage = this,
                Url = url,
                Title = Language.GetTextById(388, "Zeitnachweis")
            };
        }

        public void RefreshListItems(object sender = null, EventArgs e = null)
        {
            Logger.Debug("Refresh List Items called");
            // GetData is async void and returns at its first await, so both EndRefresh calls run
            // before the response arrives and stop the spinner early.
            GetData();
            StandardListView.EndRefresh();
            EmptyView.EndRefresh();
        }

        /// <summary>
        /// The caller cannot await this, so all errors, including a missing logged-on user, must be
        /// caught inside and reported through OnErrorReceivingTimeAttestArchive.
        /// </summary>
        public virtual async void GetData()
        {
            Logger.Debug("Get Data called");

            try
            {
                // Returns the deserialized model together with the HTTP status; only OK is treated
                // as success.
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<TimeAttestArchiveResponseModel>("time/TimeAttestArchive", new UriParameter
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession
                });

                if (responseStatus == HttpStatusCode.OK)
                {
                    OnReceivedTimeAttestArchive(responseModel);
                }
                else
                {
                    // The message starts with "Failed middleware", which the case-insensitive
                    // check in OnErrorReceivingTimeAttestArchive matches, so a non-OK status shows
                    // the generic no-connection text, not this message.
                    throw new Exception($"Failed middleware request {"time/TimeAttestArchive"}[{responseStatus}]");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                OnErrorReceivingTimeAttestArchive(e);
            }
        }

        /// <summary>
        /// A null model or a null Archive makes the foreach throw, and the catch below then shows
        /// that exception's message.
        /// </summary>
        private void OnReceivedTimeAttestArchive(TimeAttestArchiveResponseModel model)
        {
            try
            {
                var archiveEntries = new List<TimeAttestArchiveElement>();

                foreach (TimeAttestArchiveItemModel i in model.Archive)
                {
                    // For example, Periode "03/2024" becomes the title "Periode: 03/2024", with a
                    // localized label. DocumentType must equal lowercase "pdf" exactly; any other
                    // value, including "PDF", becomes png and such a row is ignored when tapped.
                    var archiveElement = new TimeAttestArchiveElement
                    {
                        ImageSource = "time.png",
                        Subtitle = Language.GetTextById(386, "Status") + ": " + i.Status,
                        Title = Language.GetTextById(384, "Periode") + ": " + i.Periode,
                        InfoToTheRight = Language.GetTextById(385, "Version") + ": " + i.Version,
                        DocumentNumber = i.DocumentNr,
                        DocumentType = "pdf" == i.DocumentType ? WebContentType.pdf : WebContentType.png
                    };
                    archiveEntries.Add(archiveElement);
                }

                // The await continuation may not be on the UI thread, so every view change is
                // queued to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (archiveEntries.Count > 0)
                    {
                        MainLayout.BackgroundColor = Com.Sage.AllaRix.Reusable.AppCommons.App.Blank;
                        EmptyView.IsVisible = false;
                        StandardListView.IsVisible = true;
                        // Queued again, so the template and items are set after the visibility
                        // changes have run.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            StandardListView.InitItemTemplate();
                            StandardListView.ItemsSource = archiveEntries;
                        });
                    }
                    else if (MainLayout.Children.Contains(StandardListView))
                    {
                        MainLayout.BackgroundColor = Com.Sage.AllaRix.Reusable.AppCommons.App.AccentedBackground;
                        // A single placeholder item fills EmptyView, with its image from
                        // EmptyListPictureProvider.
                        EmptyView.ItemsSource = new List<Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem>
                        {
                            new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem
                            {
                                Image = EmptyListPictureProvider.GetPicture(),
                                Text = "Sie haben noch keine Zeitnachweise.",
                                TextId = 387
                            }
                        };
                        StandardListView.IsVisible = false;
                        EmptyView.IsVisible = true;
                    }
                });
            }
            catch (Exception ex)
            {
                // Mapping failures show the raw exception message under the connection-error
                // title.
                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = (int)Captions.ConnectionError,
                    Text = ex.Message,
                    ConfirmText = "OK",
                    ConfirmTextId = (int)Captions.Ok
                }));
            }
        }

        protected void OnErrorReceivingTimeAttestArchive(Exception exception)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The raw message is shown only if it does not start with "Failed Middleware"
                // (ignoring case) and is not a FlurlHttpException; otherwise the generic
                // no-connection text is used.
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                    !exception.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) && !(exception is Flurl.Http.FlurlHttpException)
                        ? new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = (int)Captions.ConnectionError,
                            Text = exception.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = (int)Captions.Ok
                        }
                        : new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = (int)Captions.ConnectionError,
                            Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                            TextId = (int)Captions.CurrentlyNoConnectionToServerPleaseTryAgainLater,
                            ConfirmText = "OK",
                            ConfirmTextId = (int)Captions.Ok
                        });
            });
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises ItemSelected again with a null item, which this type
            // check skips, and it lets the same row be tapped again.
            if (e.SelectedItem is TimeAttestArchiveElement archiveElement)
            {
                ((ListView)sender).SelectedItem = null;
                // Only PDF entries are opened; png rows do nothing.
                if (WebContentType.pdf == archiveElement.DocumentType)
                {
                    TimeDocumentUriParameterModel parameter = FillItemParameter(archiveElement);

                    timeAtttestProvider.LoadAndShowDocument(parameter);
                }
            }
        }

        /// <summary>
        /// The session may be null if there is no instance or no logged-on user; the document
        /// number is sent as a string.
        /// </summary>
        protected virtual TimeDocumentUriParameterModel FillItemParameter(TimeAttestArchiveElement archiveElement)
        {
            return new TimeDocumentUriParameterModel
            {
                Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                DocumentNumber = archiveElement.DocumentNumber.ToString()
            };
        }

        /// <summary>
        /// Hides the activity indicator and removes the loading overlay if it is still shown, then
        /// shows the error.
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
            // Any XHRErrorException whose code is not xhrErrorJsonOrBackend gets a callback that
            // logs out and returns to login, passed along with the dialog; all other errors get no
            // callback.
            if (ex is XHRErrorException xhrError && xhrError.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
            {
                callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
            }

            Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
            {
                Title = "Fehler",
                TitleId = (int)Captions.Error,
                Text = ex.Message,
                ConfirmText = "OK",
                ConfirmTextId = (int)Captions.Ok
            }, callback));
        }
    }
}
