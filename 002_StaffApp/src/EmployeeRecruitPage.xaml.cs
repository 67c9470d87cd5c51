/*
 * Lists job postings fetched from the middleware endpoint "documents/jobList", opens a posting's
 * link when its row is tapped, and offers the job index page for sharing from the first toolbar
 * item. Each time the page appears it checks that the middleware is at least 4.14.0, and then
 * either loads the list or pops itself off its navigation stack. Loading runs GetData, then
 * OnReceivedJobList, which maps the response to Job items and stores the index link in url, then
 * ShowJobs on the main thread, which shows either the list or a one-item placeholder. Failures are
 * shown as a dialog, either directly in GetData or through ErrorAction. The url field,
 * browserProvider and loadingOverlay are the state these steps share.
 */
using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using StaffApp.DataObjects;
using StaffApp.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;
using static Com.Sage.AllaRix.Reusable.AppCommons.App;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeRecruitPage : RefreshingPage
    {
        /// <summary>
        /// Opens job links. OnAppearing replaces it on every appearance, so the instance built in
        /// the constructor only serves until then.
        /// </summary>
        DocumentProvider browserProvider;
        public StandardListView StandardListView { get; set; }
        /// <summary>
        /// Index page link from the latest job list response. An empty value keeps the share
        /// toolbar item disabled.
        /// </summary>
        protected String url = "";
        /// <summary>
        /// Lowest middleware version this page accepts, checked in OnAppearing.
        /// </summary>
        protected Version neededMiddlewareVersion = new Version(4, 14, 0);

        public Xamarin.Forms.NavigationPage NavigationPage;

        /// <summary>
        /// Handed to browserProvider as its overlay, and taken off Main again in ErrorAction if it
        /// is still there.
        /// </summary>
        private readonly LoadingOverlay loadingOverlay = new LoadingOverlay("");

        public EmployeeRecruitPage()
        {
            // Keeps the page content inside the iOS safe area, clear of the notch and home
            // indicator.
            On<iOS>().SetUseSafeArea(true);

            InitializeComponent();

            StandardListView = new StandardListView
            {
                HasInfoToTheRightSubtitle = false,
                HasSubtitle = true,
                HasSubtitleLineTwo = false
            };

            // Pull-to-refresh goes to the same RefreshListItems that OnAppearing calls.
            StandardListView.ItemSelected += OnItemSelected;
            StandardListView.IsPullToRefreshEnabled = true;
            StandardListView.Refreshing += RefreshListItems;
            StandardListView.Margin = new Thickness(0, 0, 0, 0);

            MainLayout.Children.Add(StandardListView);

            browserProvider = new DocumentProvider
            {
                Url = url
            };

            ((ToolbarItem)ToolbarItems[0]).IconImageSource = "share_white.png";
            ((ToolbarItem)ToolbarItems[0]).IsEnabled = !url.IsNullOrEmpty();
        }

        /// <summary>
        /// Clearing the selection lets the same row be tapped again, because ItemSelected only
        /// fires when the selection changes. Setting it to null fires this handler once more, and
        /// the type test then skips it.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is Job job)
            {
                ((ListView)sender).SelectedItem = null;
                browserProvider.ShowWebsite(job.Link);
            }
        }

        protected override void OnAppearing()
        {
            Logger.Debug(".OnAppearing() called");

            var neededMiddlewareVersionFailedMessage = new Message
            {
                Title = null,
                Text = "This functionality needs higher Example HR Middleware Version",
                TextId = (int)AppText.Texts.ThisFunctionalityNeedsHigherVersion,
                ConfirmText = "OK",
                ConfirmTextId = (int)AppText.Texts.OK
            };

            // On a failed check the loaded data is skipped and the page leaves its navigation
            // stack, provided its parent is a NavigationPage.
            if (MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(neededMiddlewareVersion, this, neededMiddlewareVersionFailedMessage))
            {
                RefreshListItems();
            }
            else
            {
                if (Parent is Xamarin.Forms.NavigationPage navigationPage)
                {
                    NavigationPage = navigationPage;
                    navigationPage.PopAsync();
                }
            }

            // Rebuilt here rather than only in the constructor because a new page has no Parent
            // yet. This also picks up the current url.
            browserProvider = new DocumentProvider
            {
                Main = Main,
                ErrorAction = ErrorAction,
                Overlay = loadingOverlay,
                Parent = Parent,
                DisplayingPage = this,
                Url = url
            };
        }

        /// <summary>
        /// Reloads this page's data before the base class does its own refresh work.
        /// </summary>
        public override void RefreshLists()
        {
            GetData();
            base.RefreshLists();
        }

        /// <summary>
        /// The default arguments let this method serve both as the Refreshing handler and as a
        /// plain call.
        /// </summary>
        public void RefreshListItems(object sender = null, EventArgs e = null)
        {
            Logger.Debug("Refresh List Items called");
            GetData();
            // GetData is async void and returns at its first await, so both refresh indicators
            // stop once the request has started, not when the list is filled.
            StandardListView.EndRefresh();
            EmptyView.EndRefresh();
        }

        public async virtual void GetData()
        {
            Logger.Debug("Get Data called");
            try
            {
                (JobListResponseModel responseModel, System.Net.HttpStatusCode responseStatus) = await MiddlewareRequest.GetFromMiddleware<JobListResponseModel>("documents/jobList", new UriParameter() { Session = SessionHandling.Instance.LoggedOnUser.UserSession });

                // Any status other than 200 becomes an exception, so the catch block below handles
                // it. For example, a 500 gives "Failed middleware request documents/jobList
                // [InternalServerError]".
                if (responseStatus == System.Net.HttpStatusCode.OK) // response code 200?
                {
                    OnReceivedJobList(responseModel);
                }
                else
                {
                    throw new Exception(string.Format("Failed middleware request {0} [{1}]", "documents/jobList", responseStatus));
                }
            }
            catch (Exception x)
            {
                Logger.Error(x);

                // Only this exception type gets the connection-error dialog here. All other errors
                // go to ErrorAction.
                if (x is InvalidUserOrPasswordException)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var message = new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = (int)AppText.Texts.ConnectionError,
                            Text = x.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = (int)AppText.Texts.OK
                        };

                        // The match ignores case, so "Failed middleware ..." also swaps in the
                        // generic no-connection text.
                        if (x.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || x is Flurl.Http.FlurlHttpException)
                        {
                            message = new Message
                            {
                                Title = "Verbindungsfehler",
                                TitleId = (int)AppText.Texts.ConnectionError,
                                Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                                TextId = (int)AppText.Texts.TemporaryNoConnectionServer,
                                ConfirmText = "OK",
                                ConfirmTextId = (int)AppText.Texts.OK
                            };
                        }

                        // No callback is passed, so confirming this dialog does not log the user
                        // out.
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, null);
                    });
                }
                else
                {
                    ErrorAction(x);
                }
            }
        }

        void OnReceivedJobList(JobListResponseModel model)
        {
            try
            {
                List<Job> jobs = new List<Job>();
                // A null JobOfferings gives an empty list, and ShowJobs then shows the
                // placeholder.
                if (model.JobOfferings != null)
                {
                    foreach (JobEntryModel job in model.JobOfferings)
                    {
                        Job newJob = new Job
                        {
                            Description = job.Description,
                            DateCreated = job.DateFrom,
                            Amount = job.Amount,
                            HasAmount = job.HasAmount,
                            Link = job.Link
                        };
                        jobs.Add(newJob);
                    }
                }

                // A null link becomes an empty string, which disables the share item and leaves
                // ShareIndexPage with an empty Uri.
                url = model.RefLinkIndexPage ?? "";
                ((ToolbarItem)ToolbarItems[0]).IsEnabled = !url.IsNullOrEmpty();

                // List and visibility changes are made on the main thread because this method runs
                // after an await.
                Device.BeginInvokeOnMainThread(() => ShowJobs(jobs));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ErrorAction(ex);
            }
        }

        /// <summary>
        /// Display given list
        /// </summary>
        /// <param name="jobs">Entries to display</param>
        protected void ShowJobs(List<Job> jobs)
        {
            // Im Falle von Einträgen die Liste anzeigen
            if (jobs.Count > 0)
            {
                // A non-empty result hides the placeholder and shows the list.
                MainLayout.BackgroundColor = Blank;
                EmptyView.IsVisible = false;
                StandardListView.IsVisible = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    StandardListView.InitItemTemplate();
                    StandardListView.ItemsSource = jobs;
                });
            }
            else if (MainLayout.Children.Contains(StandardListView))
            {
                // Placeholder anzeigen, falls keine Einträge gefunden
                MainLayout.BackgroundColor = AccentedBackground;
                // The placeholder is a single-item source for EmptyView. This branch needs
                // StandardListView to be in MainLayout, which the constructor ensures.
                var data = new PlaceholderItem
                {
                    Image = EmptyListPictureProvider.GetPicture(),
                    Text = "Es sind keine Stellen ausgeschrieben",
                    TextId = (int)AppText.Texts.PositionNotFound
                };
                var datalist = new List<PlaceholderItem>() { data };

                EmptyView.ItemsSource = datalist;

                StandardListView.IsVisible = false;
                EmptyView.IsVisible = true;
            }
        }

        /// <summary>
        /// Error event handler
        /// </summary>
        /// <param name="ex">Execption</param>
        protected void ErrorAction(System.Exception ex)
        {
            // Stops the activity indicator and removes the overlay on the main thread, whichever
            // thread reported the error.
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
            // An XHR error with any code except the JSON/backend code gets a callback that logs
            // the user out and returns to login. The callback is passed along with the dialog
            // below.
            if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend) // return to LoginPage
            {
                callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
            }

            var msg = new Message
            {
                Title = "Fehler",
                TitleId = (int)AppText.Texts.Error,
                Text = ex.Message,
                ConfirmText = "OK",
                ConfirmTextId = (int)AppText.Texts.OK
            };

            // The non-200 exception thrown in GetData ends up here, and its "Failed middleware"
            // prefix, matched without case, selects the connection-error wording.
            if (ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture))
            {
                msg = new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = (int)AppText.Texts.ConnectionError,
                    Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                    TextId = (int)AppText.Texts.TemporaryNoConnectionServer,
                    ConfirmText = "OK",
                    ConfirmTextId = (int)AppText.Texts.OK
                };
            }

            Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, msg, callback));
        }

        /// <summary>
        /// Shares the stored index link under the page title. The share task is started but not
        /// awaited.
        /// </summary>
        void ShareIndexPage(object sender, EventArgs e)
        {
            ShareTextRequest request = new Xamarin.Essentials.ShareTextRequest()
            {
                Uri = url
            };
            request.Title = Title;
            Share.RequestAsync(request);
        }
    }
}
