/*
 * Provides a reusable list page whose behaviour is supplied by the caller through delegates and
 * properties: LoadData fetches items and hands them back through the DataList setter, while
 * OnAppearingAction, ButtonList and MinimumMiddleWareVersion shape the page. On appearing, the
 * page runs OnAppearingAction and then checks the middleware version. If the version is met, it
 * loads data; otherwise it shows a message and pops itself off the navigation stack. UI changes
 * triggered by results and errors are posted to the main thread, so LoadData may report from a
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Flurl.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppCommons = Com.Sage.AllaRix.Reusable.AppCommons;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardListPage : RefreshingPage
	{
        private List<AutoTranslationButton> buttons;
        /// <summary>
        /// A single divider instance, added above the button row by AddButtonsOnBottom even when
        /// the button list is null or empty.
        /// </summary>
        private readonly BoxView separatorLine = new BoxView { BackgroundColor = AppCommons.App.Divider };

        public StandardListView StandardListView { get; set; }

        public StandardListPage()
        {
            InitializeComponent();
            // The list is made in code below the placeholder list, as on the other list pages.
            StandardListView = new StandardListView();
            // The pull-to-refresh gesture reuses RefreshListItems, so a manual pull reloads data
            // the same way a page appearance does.
            StandardListView.Refreshing += RefreshListItems;
            MainLayout.Children.Add(StandardListView);
        }

        public Version MinimumMiddleWareVersion { get; set; }

        public PlaceholderItem EmptyPlaceholder { get; set; }

        public Action<int> ItemSelectedAction { get; set; }

        public Action OnAppearingAction { get; set; }

        /// <summary>
        /// Assigning this property immediately builds the bottom bar from the given list; the
        /// getter only returns the stored list.
        /// </summary>
        public List<AutoTranslationButton> ButtonList
        {
            get => buttons;
            set
            {
                buttons = value;
                AddButtonsOnBottom(buttons);
            }
        }

        /// <summary>
        /// The first button is styled as the primary action but is added to the panel last. For
        /// example, [A, B, C] is laid out as B, C, A, so A sits at the right edge of the
        /// end-aligned horizontal panel.
        /// </summary>
        protected void AddButtonsOnBottom(List<AutoTranslationButton> buttons)
        {
            MainLayout.Children.Add(separatorLine);
            if (buttons != null && buttons.Count > 0)
            {
                var stackPanel = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5, 4, 10, 7),
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent
                };

                buttons[0].FontAttributes = FontAttributes.Bold;
                buttons[0].FontSize = 16;
                buttons[0].HeightRequest = 40;
                buttons[0].TextColor = AppCommons.App.ButtonText;
                buttons[0].BackgroundColor = AppCommons.App.Action;
                buttons[0].BorderColor = Color.Transparent;
                buttons[0].Margin = new Thickness(10, 0, 2, 2);
                buttons[0].VerticalOptions = LayoutOptions.End;

                foreach (var button in buttons.Skip(1))
                {
                    button.FontAttributes = FontAttributes.None;
                    button.FontSize = 16;
                    button.HeightRequest = 40;
                    button.TextColor = AppCommons.App.Action;
                    button.BackgroundColor = AppCommons.App.ButtonText;
                    button.BorderColor = Color.Transparent;
                    button.Margin = new Thickness(6, 0, 2, 2);

                    SetDeviceSpecificLook(button);

                    stackPanel.Children.Add(button);
                }

                // Platform styling runs after the shared settings so that corner radius and casing
                // override them.
                SetDeviceSpecificLook(buttons[0]);
                stackPanel.Children.Add(buttons[0]);

                MainLayout.Children.Add(stackPanel);
            }
        }

        /// <summary>
        /// iOS gets rounder corners, padding spaces and mixed case; Android gets nearly square
        /// upper-case buttons. Any other platform keeps the values set by the caller.
        /// </summary>
        private void SetDeviceSpecificLook(AutoTranslationButton button)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                button.CornerRadius = 10;
                button.LeadingSpaces = 2;
                button.TrailingSpaces = 2;
                button.UpperCase = false;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                button.CornerRadius = 2;
                button.UpperCase = true;
            }
        }

        /// <summary>
        /// Re-runs the caller's appearing hook before the base refresh, so any state it prepares is
        /// current for the reload.
        /// </summary>
        public override void RefreshLists()
        {
            OnAppearingAction?.Invoke();
            base.RefreshLists();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs before the version check, so the hook also executes when the page is about
            // to be popped.
            OnAppearingAction?.Invoke();

            var message = new Message
            {
                Title = null,
                Text = "This functionality needs higher Sage NORTAFEN Middleware Version",
                TextId = 74,
                ConfirmText = "OK",
                ConfirmTextId = 24
            };

            // The message is passed along so that the check itself can show it when the version is
            // too low.
            if (MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(MinimumMiddleWareVersion, this, message))
            {
                //returns true if the requested version is met by the current version
                RefreshListItems();
            }
            else
            {
                //message has been displayed that the version is not met:
                //so 'undo' the navigation
                var p = Parent as NavigationPage;
                // If the parent is not a NavigationPage, the cast yields null and the page stays
                // open after the message.
                p?.PopAsync();
            }
        }

        /// <summary>
        /// The optional parameters let this serve both as the Refreshing event handler and as a
        /// plain call. Both views have their refresh state ended because either one may be visible
        /// when the user pulls.
        /// </summary>
        public void RefreshListItems(object sender = null, EventArgs e = null)
        {
            Logger.Debug("Refresh List Items called");
            LoadData?.Invoke();

            StandardListView.EndRefresh();
            EmptyView.EndRefresh();
        }

        #region ViewModel

        public Action LoadData { get; set; }

        /// <summary>
        /// A write-only sink for LoadData's results; its body is posted to the main thread. A
        /// non-empty list shows the real list on the blank background and rebuilds its item
        /// template. An empty list shows a one-item list holding EmptyPlaceholder on the accented
        /// background.
        /// </summary>
        public List<StandardListElement> DataList
        {
            set
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (value.Count > 0)
                    {
                        MainLayout.BackgroundColor = AppCommons.App.Blank;
                        EmptyView.IsVisible = false;
                        StandardListView.IsVisible = true;
                        StandardListView.InitItemTemplate();
                        StandardListView.ItemsSource = value;
                    }
                    else
                    {
                        MainLayout.BackgroundColor = AppCommons.App.AccentedBackground;
                        EmptyView.ItemsSource = new List<PlaceholderItem>() { EmptyPlaceholder };
                        StandardListView.IsVisible = false;
                        EmptyView.IsVisible = true;
                    }
                });
            }
        }

        /// <summary>
        /// The spinner is hidden first, then the message is shown, as two posts queued in that
        /// order. Exceptions whose message starts with "Failed Middleware" (ignoring case), or any
        /// FlurlHttpException, get the fixed connection text with TextId 32. All other exceptions
        /// show their own message with no TextId.
        /// </summary>
        public void ErrorAction(Exception ex)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
            });

            Device.BeginInvokeOnMainThread(() =>
            {
                if (ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || ex is FlurlHttpException)
                {
                    // Error is raised while connecting to Middleware
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                        TextId = 32,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
                }
                else
                {
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = ex.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
                }
            });
        }

        /// <summary>
        /// Invalid credentials only show the exception message and leave the activity indicator
        /// untouched; every other exception goes through ErrorAction.
        /// </summary>
        public void ErrorReceivingDataAction(Exception exception)
        {
            if (exception is InvalidUserOrPasswordException)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = exception.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
                });
            }
            else
            {
                ErrorAction(exception);
            }
        }

        /// <summary>
        /// Clearing the selection lets the same row be tapped again, since selecting an
        /// already-selected item does not change the selection.
        /// </summary>
        public void DeselectChosenElement()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                StandardListView.SelectedItem = null;
            });
        }

        #endregion
    }
}
