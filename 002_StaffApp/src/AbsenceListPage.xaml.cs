/*
 * Shows the signed-in user's absences as a Xamarin.Forms list that is loaded from the middleware.
 * When the page appears, it checks that the middleware is at least version 1.4.1. If so, it
 * reloads the data; if not, it pops itself off the navigation stack. GetData requests
 * "absence/Absences" for the current session and hands the response to OnAbsenceListReceived. That
 * method maps and sorts the entries, then shows either the list or a placeholder view on the UI
 * thread. Selecting an entry pushes an AbsenceDetailPage, and any failure is shown as a
 * connection-error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.DataObjects;
using StaffApp.Models.Absence;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using Language = Com.Sage.AllaRix.Reusable.Localization.Language;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbsenceListPage : RefreshingPage
    {
        private StandardListView standardListView;
        public StandardListView StandardListView
        {
            set => standardListView = value;
            get => standardListView;
        }

        public NavigationPage NavigationPage;

        public AbsenceListPage()
        {
            // Pads the page to the iOS safe area so content is not drawn under system bars.
            On<iOS>().SetUseSafeArea(true);
            Title = Com.Sage.AllaRix.Reusable.Localization.Language.GetTextById(60, "Geplante Abwesenheiten");

            InitializeComponent();

            // The list is built in code after InitializeComponent because MainLayout, which it is
            // added to below, exists only after that call.
            StandardListView = new StandardListView
            {
                HasInfoToTheRightSubtitle = true,
                HasSubtitle = true,
                HasSubtitleLineTwo = true
            };

            // Selecting an item opens its detail page, and pull-to-refresh reloads the data.
            StandardListView.ItemSelected += OnItemSelected;
            StandardListView.Refreshing += RefreshListItems;

            MainLayout.Children.Add(StandardListView);
        }

        protected override void OnAppearing()
        {
            Logger.Debug(".OnAppearing() called");
            var message = new Message
                          {
                              Title = null,
                              Text = "This functionality needs higher Sage NORTAFEN Middleware Version",
                              TextId = 74,
                              ConfirmText = "OK",
                              ConfirmTextId = 24
                          };

            // The minimum version, this page and the prepared message are all passed to the check.
            // When it returns false, no data is requested.
            if (MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(new Version(1, 4, 1), this, message))
            {
                RefreshLists();
            }
            else
            {
                // The page only removes itself when its parent is a NavigationPage. Under any
                // other parent it stays visible and empty.
                if (Parent is NavigationPage navigationPage)
                {
                    NavigationPage = navigationPage;
                    navigationPage.PopAsync();
                }
            }
        }

        public override void RefreshLists()
        {
            // GetData is async void, so base.RefreshLists runs before the response arrives. The
            // list is filled later, on the UI thread.
            GetData();
            base.RefreshLists();
        }

        /// <summary>
        /// The defaulted parameters let this serve both as the Refreshing handler and as a direct
        /// call.
        /// </summary>
        public void RefreshListItems(object sender = null, EventArgs e = null)
        {
            Logger.Debug("Refresh List Items called");

            GetData();

            // GetData returns at its first await, so both refresh indicators stop as soon as the
            // request has started.
            StandardListView.EndRefresh();
            EmptyView.EndRefresh();
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Any other selection returns here, including the null raised when the deselect below
            // clears SelectedItem.
            if (!(e.SelectedItem is AbsenceItem data))
            {
                return;
            }

            ((ListView) sender).SelectedItem = null; //deselect

            // Detail navigation needs a NavigationPage parent; any other host throws.
            if (Parent is NavigationPage navigationPage)
            {
                NavigationPage = navigationPage;
                navigationPage.PushAsync(new AbsenceDetailPage(data));
            }
            else
            {
                throw new NotImplementedException("Currently only supports NavigationPage");
            }
        }

        /// <summary>
        /// As an async void method, its callers cannot await it. Every exception, including those
        /// from the request, is handled by the catch below.
        /// </summary>
        public async void GetData()
        {
            Logger.Debug("Get Data called");

            try
            {
                // The session is null when no user is logged on. Year, Status and Type are always
                // sent with these fixed values.
                var urlParameter = new AbsenceListUriParameterModel
                                   {
                                       Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                                       Year = "0",
                                       Status = "",
                                       Type = ""
                                   };

                var (responseModel, responseStatusCode) =
                    await MiddlewareRequest.GetFromMiddleware<AbsenceListResponseModel>("absence/Absences", urlParameter);
                
                OnAbsenceListReceived(responseModel);
            }
            catch (Exception e)
            {
                Action callback = null;
                // Only an XHRErrorException whose code differs from xhrErrorJsonOrBackend gets a
                // callback, which logs out and returns to login. Every other exception only shows
                // the message.
                if (e is XHRErrorException ex && ex.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                // The message display is queued onto the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                                                                           new Message
                                                                           {
                                                                               Title =
                                                                                   "Verbindungsfehler",
                                                                               TitleId =
                                                                                   31,
                                                                               Text = e.Message,
                                                                               ConfirmText =
                                                                                   "OK",
                                                                               ConfirmTextId =
                                                                                   24
                                                                           },
                                                                           callback);
                });
            }
        }

        /// <summary>
        /// Maps the response, sorts it and chooses which view to show. A null model, a null
        /// VacationRequests, a failed cast or a null DateFrom all throw, and the catch below
        /// reports them.
        /// </summary>
        private void OnAbsenceListReceived(AbsenceListResponseModel model)
        {
            try
            {
                var absences = new List<StaffAbsenceItem>();

                foreach (var item in model.VacationRequests)
                {
                    // The cast throws InvalidCastException if MapToTodoItem returns anything other
                    // than an AbsenceItem.
                    var toDoItem = (AbsenceItem) item.MapToTodoItem();

                    var absence = new StaffAbsenceItem(toDoItem);

                    absences.Add(absence);
                }

                // Sorts by start date only, ignoring the time of day. For example, entries
                // starting 12 May 09:00, 3 March 14:00 and 3 March 08:00 become 3 March, 3 March,
                // 12 May. OrderBy is stable, so the two 3 March entries keep their server order.
                absences = absences.OrderBy(x => x.DateFrom.Value.Date).ToList();

                Device.BeginInvokeOnMainThread(() =>
                {
                    // A non-empty result shows the list and hides the placeholder.
                    if (absences.Count > 0)
                    {
                        MainLayout.BackgroundColor = App.Blank;
                        EmptyView.IsVisible = false;
                        StandardListView.IsVisible = true;

                        // This second queued step sets up the item template before assigning
                        // ItemsSource, so rows render with it.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            StandardListView.InitItemTemplate();

                            StandardListView.ItemsSource = absences;
                        });
                    }
                    else if (MainLayout.Children.Contains(StandardListView))
                    {
                        // The empty branch only runs while StandardListView is in MainLayout,
                        // which the constructor ensures. It switches to the accented background
                        // with a single placeholder entry.
                        MainLayout.BackgroundColor = App.AccentedBackground;

                        EmptyView.ItemsSource = new List<PlaceholderItem> {
                                                                              new PlaceholderItem
                                                                              {
                                                                                  Image = EmptyListPictureProvider.GetPicture(),
                                                                                  Text = "Sie haben noch keine Abwesenheiten.",
                                                                                  TextId = 79
                                                                              },
                                                                       };

                        StandardListView.IsVisible = false;
                        EmptyView.IsVisible = true;
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors raised while mapping get the same message as request errors but no logout
                // callback.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                                                                           new Message
                                                                           {
                                                                               Title = "Verbindungsfehler",
                                                                               TitleId = 31,
                                                                               Text = ex.Message,
                                                                               ConfirmText = "OK",
                                                                               ConfirmTextId = 24
                                                                           });

                });
            }
        }
    }
}
