/*
 * Builds, in code, a 60-unit-high bar of three equal-width buttons for a task that has not
 * started: send SMS, start navigation and start registration. Every command, visibility, enabled
 * state and caption is bound by path against the bottomButtonBar element rather than each
 * control's own BindingContext, so paths begin with "BindingContext." to reach that element's view
 * model. CreateButtonContent gives each button an icon glyph and a localized caption, and
 * GetIconFontFamily picks the icon font per platform.
 */
namespace StaffApp.Core.Views
{
    using Syncfusion.XForms.Buttons;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Two column alternative for PlanningDetail page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningDetailTwoColumn : ContentView
    {
        /// <summary>
        /// The Grid is returned typed as object. Columns are filled left to right: SMS in 0,
        /// navigation in 1, registration in 2.
        /// </summary>
        private object LoadNotStartedBar()
        {
            // Three one-star columns each take a third of the width, and zero padding and spacing
            // let the buttons sit edge to edge.
            var grid = new Grid
            {
                Padding = new Thickness(0d),
                ColumnSpacing = 0d,
                HeightRequest = 60d,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) }
                    }
            };

            var sendSmsButton = new SfButton
            {
                WidthRequest = 85d,
                HeightRequest = 60d
            };
            Grid.SetColumn(sendSmsButton, 0);
            // Command, visibility and enabled state all come from the same view model, so hiding
            // or disabling this button needs no code here.
            this.BindToButtonBar(sendSmsButton, SfButton.CommandProperty, "BindingContext.SendSmsCommand");
            this.BindToButtonBar(sendSmsButton, VisualElement.IsVisibleProperty, "BindingContext.ShowSendSms");
            this.BindToButtonBar(sendSmsButton, VisualElement.IsEnabledProperty, "BindingContext.SendSmsEnabled");
            // When SendSmsEnabled is false, the button enters the Disabled state of the
            // CommonStates group and turns light grey. When re-enabled, the Normal state restores
            // the dark blue.
            VisualStateManager.SetVisualStateGroups(
                sendSmsButton,
                new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                            {
                                new VisualState
                                {
                                    Name = "Disabled",
                                    Setters =
                                        {
                                            new Setter
                                            {
                                                Property = SfButton.BackgroundColorProperty,
                                                Value = Color.FromHex("#eeeeee")
                                            }
                                        }
                                },
                                new VisualState
                                {
                                    Name = "Normal",
                                    Setters =
                                        {
                                            new Setter
                                            {
                                                Property = SfButton.BackgroundColorProperty,
                                                Value = Color.FromHex("#FF4F647D")
                                            }
                                        }
                                }
                            }
                    }
                });
            sendSmsButton.Content = this.CreateButtonContent(
                "\uF1D8",
                "BindingContext.Localizations[Notification_Planning_OnMyWay_Question]");
            grid.Children.Add(sendSmsButton);

            var navigationButton = new SfButton
            {
                WidthRequest = 85d,
                HeightRequest = 60d
            };
            Grid.SetColumn(navigationButton, 1);
            // This colour is set directly rather than through visual states, and this button has
            // no IsEnabled binding.
            navigationButton.SetValue(SfButton.BackgroundColorProperty, Color.FromHex("#00A0DC"));
            this.BindToButtonBar(navigationButton, SfButton.CommandProperty, "BindingContext.StartNavigationCommand");
            // The navigation button shows only while IsNormalTask is true. When it is hidden,
            // column 1 stays reserved because the column widths are fixed stars.
            this.BindToButtonBar(navigationButton, VisualElement.IsVisibleProperty, "BindingContext.IsNormalTask");
            navigationButton.Content = this.CreateButtonContent(
                "\uF124",
                "BindingContext.Localizations[Planning_GPS_Button]");
            grid.Children.Add(navigationButton);

            // Unlike the other two buttons, this one has no fixed width and fills its column. Its
            // icon is aligned to the left.
            var registrationButton = new SfButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60d,
                ImageAlignment = Alignment.Left
            };
            Grid.SetColumn(registrationButton, 2);
            registrationButton.SetValue(SfButton.BackgroundColorProperty, Color.FromHex("#009688"));
            // Only the command is bound here, so this button's visibility and enabled state are
            // not tied to the view model.
            this.BindToButtonBar(registrationButton, SfButton.CommandProperty, "BindingContext.StartRegistrationCommand");
            registrationButton.Content = this.CreateButtonContent(
                "\uF017",
                "BindingContext.Localizations[Planning_StartRegistration_Button]");
            grid.Children.Add(registrationButton);

            return grid;
        }

        /// <summary>
        /// The explicit source makes every path resolve from bottomButtonBar, so these bindings
        /// follow whatever BindingContext that element has rather than inheriting from the target.
        /// </summary>
        private void BindToButtonBar(BindableObject target, BindableProperty property, string path)
        {
            target.SetBinding(property, new Binding(path, source: this.bottomButtonBar));
        }

        /// <summary>
        /// The icon label is static text, while the caption's Text is bound through captionPath.
        /// For example, "BindingContext.Localizations[Planning_GPS_Button]" reads the Localizations
        /// indexer with that key.
        /// </summary>
        private StackLayout CreateButtonContent(string icon, string captionPath)
        {
            var caption = new Label
            {
                TextColor = Color.White,
                Margin = new Thickness(0d),
                FontSize = 14d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            this.BindToButtonBar(caption, Label.TextProperty, captionPath);

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0d),
                Spacing = 0d,
                HeightRequest = 60d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                    {
                        new Label
                        {
                            // The glyph only renders as an icon when FontFamily resolves to the
                            // icon font chosen below.
                            Text = icon,
                            FontSize = 20d,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.White,
                            Margin = new Thickness(0d),
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            FontFamily = GetIconFontFamily()
                        },
                        caption
                    }
            };
        }

        /// <summary>
        /// Font family names differ per platform because each platform looks up fonts its own way.
        /// </summary>
        private static string GetIconFontFamily()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // On iOS the font is looked up by its family name alone.
                    return "Font Awesome 5 Free";
                case Device.Android:
                    // On Android the value uses the "file#family" form, naming the bundled font
                    // file and the family inside it.
                    return "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
                default:
                    // On other platforms, null leaves the label on the platform default font.
                    return null;
            }
        }
    }
}
