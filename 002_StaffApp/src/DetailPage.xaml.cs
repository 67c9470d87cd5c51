/*
 * Builds a Xamarin.Forms detail page with a heading block, a red label/value block, a label/value
 * info panel, a StandardListView of items and a bottom row of buttons. Each list-typed property
 * setter stores its value and at once rebuilds the matching part of the layout, so assigning again
 * replaces what was shown (the button row excepted). CreateNewElementsList places the list view in
 * MainLayout; it is called from the constructor and again from every OnAppearing, which also
 * clears the selection and re-enables the buttons. Taps on list items reach callers through
 * ListItemSelected as an index, except while IsListLoading is true. IsWorking and IsListLoading
 * share one ActivityIndicator and change it on the main thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Xamarin.Forms;
using AppCommons = Com.Sage.AllaRix.Reusable.AppCommons;

// ReSharper disable HeuristicUnreachableCode
#pragma warning disable 162

namespace StaffApp
{
    /// <inheritdoc cref="INotifyPropertyChanged" />
    /// <inheritdoc cref="ContentPage" />
    public partial class DetailPage : INotifyPropertyChanged
    {

        /// <summary>
        /// Action that is called when a list item is selected.
        /// Transfered via the Init() method.
        /// </summary>
        /// <param name="index">index of the selection list item</param>
        public delegate void ListItemSelectedDelegate(int index);


        /// <summary>
        /// Label/value pairs for the info panel; assigning AdditionalInfos rebuilds the panel from
        /// them.
        /// </summary>
        private List<AdditonalInfo> additonalInfos;
        private List<string> headingTexts;
        private List<AutoTranslationButton> buttons;
        /// <summary>
        /// Holds the panel that AddAdditionalInfo built last, so the next AdditionalInfos
        /// assignment can remove it from InfoLayout before a new one is added.
        /// </summary>
        private StackLayout additionalInfoLayout;
        public StandardListView StandardListView { get; set; }
        /// <summary>
        /// Receives the zero-based index of a tapped list item from OnItemSelected.
        /// </summary>
        public ListItemSelectedDelegate ListItemSelected;
        /// <summary>
        /// Item1 is shown in AccentedText and Item2 in AccentedInfo, side by side on one row per
        /// tuple.
        /// </summary>
        private List<Tuple<string, string>> redValueTexts;
        /// <summary>
        /// A single instance that AddButtonsOnBottom adds to MainLayout; SeperatorLineVisible shows
        /// or hides it.
        /// </summary>
        private readonly BoxView separatorLine = new BoxView { BackgroundColor = AppCommons.App.Divider };

        #region Page lifecycle


        /// <inheritdoc />
        /// <summary>
        /// Set and unset page-events
        /// </summary>
        public Action PoppedAction { get; set; }
        /// <summary>
        /// Handler for a NavigationPage's Popped event, which fires for whichever page is popped.
        /// It acts only when the popped page is this one: it runs PoppedAction, then detaches
        /// itself from the parent NavigationPage.
        /// </summary>
        public void OnPop(object sender, NavigationEventArgs args)
        {
            if (this == args.Page)
            {
                PoppedAction?.Invoke();
                // Detaching works only while Parent is still the NavigationPage; otherwise the
                // handler stays attached.
                if (Parent is NavigationPage navigationPage)
                    navigationPage.Popped -= OnPop;
            }
        }

        /// <summary>
        /// For Gesture action
        /// (not overriding OnBackButtonPressed because this does not work when Gesture action is used to perform a pop)
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        public string BackButtonTitle => Language.GetTextById(71); // "Zurück"

        #endregion Page lifecycle

        public DetailPage()
        {
            InitializeComponent();
            // The list view stands in the layout from the start, so the items set before the page
            // first appears stay (OnAppearing re-inserts a list view that is in the layout).
            CreateNewElementsList();
        }


        /// <summary>
        /// Sets the Visibility of the ActivityIndicator (and thereby the Working-Status) for text inputs
        /// Direct setting of the ActivityIndicator is with the methods of the Title.
        /// U.a. for uploading Pictures.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is working; otherwise, <c>false</c>.
        /// </value>
        public bool IsWorking
        {
            // Posted to the main thread so it can be set from any thread; the property has no
            // getter, and IsListLoading reads the same indicator.
            set => Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = value;
                ActivityIndicator.IsRunning = value;
            });
        }

        /// <summary>
        /// Deselect an eventually selected List Item and reset the Working-Status
        /// </summary>
        /// <inheritdoc cref="ContentPage.OnAppearing" />
        protected override void OnAppearing()
        {
            // get rid of the highlertes list item if there is one.
            if (StandardListView.SelectedItem != null)
                StandardListView.SelectedItem = null;

            // Every bottom button is enabled again whenever the page appears, whatever state it
            // was left in.
            if (buttons != null)
                foreach (var button in buttons)
                    button.IsEnabled = true;

            // Runs on every appearance; see CreateNewElementsList for how the current list view
            // and its items are kept.
            CreateNewElementsList();

            base.OnAppearing();
        }

        #region Lists

        public List<AutoTranslationButton> ButtonList
        {
            get => buttons;
            set
            {
                buttons = value;
                // Each assignment appends the separator and, for a non-empty list, a new button
                // row to the end of MainLayout; rows added by earlier assignments are not removed.
                AddButtonsOnBottom(buttons);
            }
        }

        public bool SeperatorLineVisible
        {
            get => separatorLine.IsVisible;
            set => separatorLine.IsVisible = value;
        }

        public string ImageSource
        {
            get => IconImage.Source.ToString();
            // Xamarin.Forms converts the string implicitly into an ImageSource, as a file or, for
            // an absolute URI, as a URI source.
            set => IconImage.Source = value;
        }

        public double ImageHeight
        {
            get => IconImage.HeightRequest;
            set => IconImage.HeightRequest = value;
        }

        public List<AdditonalInfo> AdditionalInfos
        {
            get => additonalInfos;
            set
            {
                additonalInfos = value;;
                // The field is set first because AddAdditionalInfo reads it through the property;
                // removing the old panel keeps one panel in InfoLayout after repeated assignments.
                if (additionalInfoLayout != null)
                    InfoLayout.Children.Remove(additionalInfoLayout);
                AddAdditionalInfo(InfoLayout);
            }
        }


        /// <summary>
        /// Sets the Visibility of the ActivityIndicator (and thereby the Working-Status)
        /// Direct setting of the ActivityIndicator is with the methods of the Title.
        /// U.a. for loading lists.
        /// </summary>
        /// <value>
        ///   <c>true</c> if that list is currently loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsListLoading
        {
            // Reads IsRunning directly, so it gives the value already applied on the main thread,
            // not one the setter has only queued.
            get => ActivityIndicator.IsRunning;
            set => Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsRunning = value;
                ActivityIndicator.IsVisible = value;
                // Selection is turned off while loading; OnItemSelected checks IsListLoading as
                // well.
                StandardListView.SelectionMode = value ? ListViewSelectionMode.None : ListViewSelectionMode.Single;
            });
        }

        /// <inheritdoc />
        /// <summary>
        /// Shows in the NavigationBar as title of this page
        /// </summary>
        /// <value>
        /// Title of the Page
        /// </value>
        public string PageTitle { get => Title; set => Title = value; }

        public List<string> HeadingTexts
        {
            get => headingTexts;
            set
            {
                headingTexts = value;
                // The header is cleared before AddHeadingTexts so that a new list replaces the old
                // headings and is not appended to them.
                HeaderLayout.Children.Clear();
                AddHeadingTexts();
            }
        }

        public List<Tuple<string, string>> RedValueTexts
        {
            get => redValueTexts;
            set
            {
                redValueTexts = value;
                RedValueTextLayout.Children.Clear();
                // Assigning null leaves the block empty.
                if (redValueTexts != null)
                    foreach (var redValue in redValueTexts)
                    {
                        var redValueInfoLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                        redValueInfoLayout.Children.Add(new Label
                        {
                            Text = redValue.Item1,
                            TextColor = AppCommons.App.AccentedText,
                            FontSize = 14
                        });
                        redValueInfoLayout.Children.Add(new Label
                        {
                            Text = redValue.Item2,
                            TextColor = AppCommons.App.AccentedInfo,
                            FontSize = 14
                        });
                        RedValueTextLayout.Children.Add(redValueInfoLayout);
                    }
            }
        }

        public List<StandardListElement> ListItems
        {
            // The cast needs ItemsSource to hold a List<StandardListElement>, as it does when it
            // was set through this property; any other source type throws InvalidCastException.
            get => (List<StandardListElement>) StandardListView.ItemsSource;
            set => StandardListView.ItemsSource = value;
        }
        #endregion Startup

        #region Creating Elements

        /// <summary>
        /// The first text gets size 22 and the others 18. Texts are compared by value with First(),
        /// so a later text equal to the first also gets 22: ["A","B","A"] gives 22, 18, 22. Virtual
        /// so a derived page can lay out the header its own way.
        /// </summary>
        protected virtual void AddHeadingTexts()
        {
            if (headingTexts != null)
                foreach (var text in headingTexts)
                {
                    var headingTextLabel = new Label { Text = text, TextColor = AppCommons.App.AccentedText };
                    headingTextLabel.FontSize = headingTexts.First() == text ? 22 : 18;
                    headingTextLabel.LineBreakMode = LineBreakMode.TailTruncation;
                    // With more than one heading, a bottom margin of -5 pulls the lines closer
                    // together; a single heading keeps the default margin.
                    if (headingTexts.Count() > 1)
                        headingTextLabel.Margin = new Thickness(0, 0, 0, -5);

                    HeaderLayout.Children.Add(headingTextLabel);
                }
        }

        /// <summary>
        /// Builds two columns side by side, labels on the left and values on the right, with one
        /// Label in each column per entry. Rows line up only while both labels are the same height;
        /// values are truncated at the tail. Nothing is built when AdditionalInfos is null.
        /// </summary>
        private void AddAdditionalInfo(StackLayout infoLayout)
        {
            if (AdditionalInfos != null)
            {
                additionalInfoLayout = new StackLayout
                {
                    BackgroundColor = AppCommons.App.HeaderBackground,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var labelLayout = new StackLayout
                {
                    BackgroundColor = AppCommons.App.HeaderBackground,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0, 0, 9, 0)
                };
                var valueLayout = new StackLayout {BackgroundColor = AppCommons.App.HeaderBackground};

                additionalInfoLayout.Children.Add(labelLayout);
                additionalInfoLayout.Children.Add(valueLayout);

                // The panel goes at the end of whatever InfoLayout already contains.
                infoLayout.Children.Add(additionalInfoLayout);

                foreach (var infos in AdditionalInfos)
                {
                    labelLayout.Children.Add(new Label
                    {
                        Text = infos.Label,
                        TextColor = AppCommons.App.PrimaryText,
                        FontSize = 16,
                        Margin = new Thickness(0, 0, 20, 0),
                        MinimumWidthRequest = 200
                    });
                    valueLayout.Children.Add(new Label
                    {
                        Text = infos.Value,
                        TextColor = AppCommons.App.SecondaryText,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.TailTruncation
                    });
                }
            }
        }

        protected void AddButtonsOnBottom(List<AutoTranslationButton> buttons)
        {
            // The separator is added even when the list is null or empty.
            MainLayout.Children.Add(separatorLine);
            if (buttons?.Count > 0)
            {
                var buttonLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5, 4, 10, 7),
                    BackgroundColor = AppCommons.App.Blank
                };

                // set the first (and most important) button to the accent color 
                buttons[0].FontAttributes = FontAttributes.Bold;
                buttons[0].FontSize = 16;
                buttons[0].HeightRequest = 40;
                buttons[0].TextColor = AppCommons.App.ButtonText;
                buttons[0].BackgroundColor = AppCommons.App.Action;
                buttons[0].BorderColor = Color.Transparent;
                buttons[0].Margin = new Thickness(10, 0, 2, 2);
                buttons[0].VerticalOptions = LayoutOptions.End; 

                // The other buttons are added to the row first, in list order.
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
                    buttonLayout.Children.Add(button);
                }

                SetDeviceSpecificLook(buttons[0]);
                // The first button is added last, so it sits at the right end of the end-aligned
                // row: [Save, Cancel, Delete] shows as Cancel, Delete, Save.
                buttonLayout.Children.Add(buttons[0]);

                MainLayout.Children.Add(buttonLayout);
            }
        }

        /// <summary>
        /// iOS gets a corner radius of 10, padding spaces and mixed-case text; Android gets a
        /// radius of 2 and upper-case text; other platforms keep the button's defaults.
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
        /// The index is -1 when the selection is cleared, which includes the event raised by
        /// setting SelectedItem to null on the last line. The check keeps that from reaching
        /// ListItemSelected. Clearing the selection at once lets the same item be tapped again.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItemIndex != (-1) && !this.IsListLoading)
                ListItemSelected?.Invoke(e.SelectedItemIndex);
            StandardListView.SelectedItem = null;
        }


        private void CreateNewElementsList()
        {
            // A fully set-up list view with the selection handler and item template attached,
            // ready to be placed in the layout.
            var newView = new StandardListView
            {
                BackgroundColor = AppCommons.App.Blank,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                Margin = new Thickness(0, 0, 0, 0),
                HasSubtitle = true
            };
            newView.ItemSelected += OnItemSelected;

            newView.InitItemTemplate();

            // In the constructor StandardListView is still null, so IndexOf returns -1 and the
            // else branch adds the new view.
            var index = MainLayout.Children.IndexOf(StandardListView);

            // When the current list view is already in MainLayout, it is taken out and re-inserted
            // at the same position with its ItemsSource assigned again, and a previously selected
            // item is scrolled into view without animation.
            if (index != -1)
            {
                var selectedItem = StandardListView.SelectedItem;
                MainLayout.Children.Remove(StandardListView);

                var temp = StandardListView.ItemsSource;
                newView.SelectionMode = StandardListView.SelectionMode;
#pragma warning disable CS0618 // Typ oder Element ist veraltet
                StandardListView.ItemsSource = temp;
#pragma warning restore CS0618 // Typ oder Element ist veraltet
                MainLayout.Children.Insert(index, StandardListView);
                if (selectedItem != null)
                    StandardListView.ScrollTo(selectedItem, ScrollToPosition.MakeVisible, false);
            }
            else
            {
                StandardListView = newView;
                MainLayout.Children.Add(StandardListView);
            }
        

            // Whichever branch ran, the selection mode ends up matching the current loading state.
            StandardListView.SelectionMode =
                this.IsListLoading ? ListViewSelectionMode.None : ListViewSelectionMode.Single;
        }
    }
    #endregion Creating Elements
}
