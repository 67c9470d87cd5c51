/*
 * Builds the horizontal status row shown while a registration is running: an indent, a bold
 * "elapsed time" caption with a colon, the live elapsed time, then pause and stop buttons. The
 * method only constructs controls and never reads view-model values itself. Every text, visibility
 * and command binding uses bottomButtonBar as its source, so each path starts at that element's
 * BindingContext and follows it when it changes.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetail : ContentView
    {
        /// <summary>
        /// Returns the finished layout typed as object, so a caller needing View members has to
        /// cast it.
        /// </summary>
        private object LoadRunningBar()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                HeightRequest = 60
            };

            // Has no text; its fixed 18-unit width only indents the row.
            var spacerLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                WidthRequest = 18
            };
            layout.Children.Add(spacerLabel);

            var elapsedCaptionLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                FontAttributes = FontAttributes.Bold
            };
            // The bracketed part is an indexer path, so the caption comes from Localizations with
            // the literal key Planning_Elapsed_Time.
            elapsedCaptionLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Localizations[Planning_Elapsed_Time]", source: bottomButtonBar));
            layout.Children.Add(elapsedCaptionLabel);

            var separatorLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                Text = ": ",
                FontAttributes = FontAttributes.Bold
            };
            layout.Children.Add(separatorLabel);

            // FillAndExpand lets this label take all width left over, pushing the two 85-wide
            // buttons to the right edge.
            var elapsedTimeLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            elapsedTimeLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.TimeManager.FormattedElapsedTime", source: bottomButtonBar));
            layout.Children.Add(elapsedTimeLabel);

            var pauseButton = new Button
            {
                Style = FindStyle("ActionButtonStyle"),
                BackgroundColor = Color.FromHex("#00A0DC"),
                WidthRequest = 85
            };
            pauseButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Pause_Button]", source: bottomButtonBar));
            // When AllowedToPause is false the StackLayout gives this button no space, so the time
            // label widens to fill its place.
            pauseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.AllowedToPause", source: bottomButtonBar));
            pauseButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PauseRegistrationCommand", source: bottomButtonBar));
            layout.Children.Add(pauseButton);

            var stopButton = new Button
            {
                Style = FindStyle("ActionButtonStyle"),
                BackgroundColor = Color.FromHex("#FF5B5B"),
                WidthRequest = 85
            };
            stopButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Stop_Button]", source: bottomButtonBar));
            // Has no visibility binding, so stop stays shown whenever the row is.
            stopButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.StopRegistrationCommand", source: bottomButtonBar));
            layout.Children.Add(stopButton);

            return layout;
        }
    }
}
