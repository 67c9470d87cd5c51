/*
 * Builds, in code, the row shown while a day's time registration runs: a bold localized caption
 * and colon, the running elapsed time, then pause and stop buttons. Every binding sets
 * dayRegistrationBar as its Source and reads through that element's BindingContext, so text,
 * commands and the stop button's enabled state come from whatever that element is bound to, not
 * from the item the template is applied to. Styles are looked up by key in this view's Resources,
 * so those keys must be present when the template is instantiated.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StaffApp.Core.Helpers;
using StaffApp.Core.Custom;
using Syncfusion.ListView.XForms;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared;
using System.Linq.Expressions;

namespace StaffApp.Core.Views
{
    public partial class PlanningList : ContentView
    {

        /// <summary>
        /// Builds the template for the day registration bar: elapsed time with pause and stop buttons.
        /// </summary>
        /// <returns>The <see cref="T:Xamarin.Forms.DataTemplate"/> to use.</returns>
        private DataTemplate CreateDayRunningBarTemplate()
        {
            // The factory runs each time the template is instantiated, so each use gets its own
            // set of controls.
            var dayRunningBarTemplate = new DataTemplate(() =>
            {
                var stackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0), Spacing = 0, HeightRequest = 60 };

                // An empty label with a fixed width of 18 serves only as a left indent before the
                // caption.
                var leftTimeInfoLabel = new Label { Style = (Style)Resources["TimeInfoStyle"], WidthRequest = 18 };
                stackLayout.Children.Add(leftTimeInfoLabel);

                var dayElapsedTimeLabel = new Label { Style = (Style)Resources["TimeInfoStyle"] };
                // The caption text is read from the Localizations collection using the key inside
                // the brackets.
                dayElapsedTimeLabel.SetBinding(Label.TextProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.Localizations[Planning_Day_Elapsed_Time]" });
                // Parsing the string "Bold" through the converter yields FontAttributes.Bold.
                dayElapsedTimeLabel.FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold");
                stackLayout.Children.Add(dayElapsedTimeLabel);

                var colonTimeInfoLabel = new Label { Style = (Style)Resources["TimeInfoStyle"] };
                colonTimeInfoLabel.Text = ": ";
                colonTimeInfoLabel.FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold");
                stackLayout.Children.Add(colonTimeInfoLabel);


                var elapsedTimeLabel = new Label { Style = (Style)Resources["TimeInfoStyle"] };
                elapsedTimeLabel.SetBinding(Label.TextProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.DayTimeRegistrationViewModel.TimeManager.FormattedElapsedTime" });
                // FillAndExpand lets the elapsed time take up the remaining width, which pushes
                // both buttons to the right edge.
                elapsedTimeLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackLayout.Children.Add(elapsedTimeLabel);

                var pauseButton = new Button { Style = (Style)Resources["ActionButtonStyle"] };
                pauseButton.SetBinding(Button.TextProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.Localizations[Planning_Pause_Button]" });
                pauseButton.BackgroundColor = Color.FromRgb(0, 160, 220);
                pauseButton.SetBinding(Button.CommandProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.DayTimeRegistrationViewModel.PauseRegistrationCommand" });
                pauseButton.WidthRequest = 85;
                stackLayout.Children.Add(pauseButton);

                var stopButton = new Button { Style = (Style)Resources["ActionButtonStyle"] };
                stopButton.SetBinding(Button.TextProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.Localizations[Planning_Day_Stop_Button]" });
                stopButton.BackgroundColor = Color.FromRgb(255, 91, 91);
                stopButton.TextColor = Color.White;
                // Unlike the pause button, the stop button's enabled state comes from its own
                // view-model property.
                stopButton.SetBinding(VisualElement.IsEnabledProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.DayTimeRegistrationViewModel.StopRegistrationButtonIsEnabled" });
                stopButton.SetBinding(Button.CommandProperty, new Binding { Source = dayRegistrationBar, Path = "BindingContext.DayTimeRegistrationViewModel.StopRegistrationCommand" });
                stopButton.WidthRequest = 80;
                stopButton.CornerRadius = 0;
                stopButton.BorderWidth = 0;
                stopButton.Margin = new Thickness(0);
                // With no corner radius, border or margin, and vertical fill, the stop button
                // spans the full 60-unit height of the row.
                stopButton.VerticalOptions = LayoutOptions.FillAndExpand;
                stackLayout.Children.Add(stopButton);

                return stackLayout;
            });

            return dayRunningBarTemplate;
        }
    }
}
