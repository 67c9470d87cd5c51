/*
 * Builds in code a 60-unit-high horizontal bar with a bold localized elapsed-time caption, the
 * formatted elapsed time, and pause and stop buttons. Every binding uses bottomButtonBar as its
 * source and reads paths under that element's BindingContext, so the bar follows whatever view
 * model it carries. Every label takes its style from FindTimeInfoStyle.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Views {
    public partial class PlanningDetailTwoColumn : ContentView {

        private object LoadRunningBar() {
            StackLayout layout = new StackLayout();
            // Attaches a fresh name scope to the layout, so names inside it resolve separately
            // from the enclosing view.
            Xamarin.Forms.Internals.NameScope.SetNameScope(layout, new Xamarin.Forms.Internals.NameScope());
            layout.Orientation = StackOrientation.Horizontal;
            layout.Padding = new Thickness(0);
            layout.Spacing = 0;
            layout.HeightRequest = 60;

            // An empty 18-wide label acts as a left indent before the caption.
            Label spacerLabel = new Label();
            spacerLabel.Style = FindTimeInfoStyle();
            spacerLabel.WidthRequest = 18;
            layout.Children.Add(spacerLabel);

            Label captionLabel = new Label();
            captionLabel.Style = FindTimeInfoStyle();
            // The indexer key Planning_Elapsed_Time selects the localized caption from the
            // Localizations collection.
            captionLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Localizations[Planning_Elapsed_Time]", source: bottomButtonBar));
            captionLabel.FontAttributes = FontAttributes.Bold;
            layout.Children.Add(captionLabel);

            Label separatorLabel = new Label();
            separatorLabel.Style = FindTimeInfoStyle();
            separatorLabel.Text = ": ";
            separatorLabel.FontAttributes = FontAttributes.Bold;
            layout.Children.Add(separatorLabel);

            Label elapsedTimeLabel = new Label();
            elapsedTimeLabel.Style = FindTimeInfoStyle();
            elapsedTimeLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.TimeManager.FormattedElapsedTime", source: bottomButtonBar));
            // FillAndExpand lets this label take the leftover width, which pushes the two 100-wide
            // buttons to the right edge.
            elapsedTimeLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Add(elapsedTimeLabel);

            Button pauseButton = new Button();
            pauseButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Pause_Button]", source: bottomButtonBar));
            pauseButton.BackgroundColor = new Color(0, 0.6274510025978088, 0.8627451062202454, 1);
            pauseButton.TextColor = Color.White;
            // The pause button hides when AllowedToPause is false; the stop button has no such
            // binding and stays visible.
            pauseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.AllowedToPause", source: bottomButtonBar));
            pauseButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PauseRegistrationCommand", source: bottomButtonBar));
            pauseButton.WidthRequest = 100;
            // Zero corner radius, border and margin let the buttons fill the bar's full height
            // edge to edge.
            pauseButton.CornerRadius = 0;
            pauseButton.BorderWidth = 0;
            pauseButton.Margin = new Thickness(0);
            pauseButton.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Add(pauseButton);

            Button stopButton = new Button();
            stopButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Stop_Button]", source: bottomButtonBar));
            stopButton.BackgroundColor = new Color(1, 0.35686275362968445, 0.35686275362968445, 1);
            stopButton.TextColor = Color.White;
            stopButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.StopRegistrationCommand", source: bottomButtonBar));
            stopButton.WidthRequest = 100;
            stopButton.CornerRadius = 0;
            stopButton.BorderWidth = 0;
            stopButton.Margin = new Thickness(0);
            stopButton.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Add(stopButton);

            return layout;
        }

        /// <summary>
        /// Checks this view's resources first, so a local TimeInfoStyle overrides an
        /// application-wide one; returns null when neither defines it, leaving default label
        /// styling.
        /// </summary>
        private Style FindTimeInfoStyle() {
            object style;
            if (Resources != null && Resources.TryGetValue("TimeInfoStyle", out style))
                return (Style)style;
            // Checks Application.Current for null so the lookup still works when no application
            // instance exists.
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue("TimeInfoStyle", out style))
                return (Style)style;
            return null;
        }
    }
}
