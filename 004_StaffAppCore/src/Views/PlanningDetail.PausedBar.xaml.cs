/*
 * Builds in code a horizontal bar of a bold localized elapsed-time caption, a colon, the formatted
 * elapsed time and a restart button that runs the resume-registration command. Every binding uses
 * bottomButtonBar as its source, so the paths resolve against that control's BindingContext rather
 * than this view's own. Styles come from a lookup that walks up the element tree before falling
 * back to application resources.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetail : ContentView, INotifyPropertyChanged
    {
        private object LoadPausedBar()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                HeightRequest = 60
            };

            // An empty, fixed-width label gives an 18-unit left indent in the same text style as
            // the row.
            var spacerLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                WidthRequest = 18
            };
            layout.Children.Add(spacerLabel);

            var captionLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                FontAttributes = FontAttributes.Bold
            };
            captionLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Localizations[Planning_Elapsed_Time]", source: bottomButtonBar));
            layout.Children.Add(captionLabel);

            var separatorLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                Text = ": ",
                FontAttributes = FontAttributes.Bold
            };
            layout.Children.Add(separatorLabel);

            // FillAndExpand takes the leftover width, which pushes the button to the right edge.
            var elapsedTimeLabel = new Label
            {
                Style = FindStyle("TimeInfoStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            elapsedTimeLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.TimeManager.FormattedElapsedTime", source: bottomButtonBar));
            layout.Children.Add(elapsedTimeLabel);

            var restartButton = new Button
            {
                Style = FindStyle("ActionButtonStyle"),
                BackgroundColor = Color.FromHex("#009688"),
                WidthRequest = 85
            };
            restartButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Restart_Button]", source: bottomButtonBar));
            restartButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ResumeRegistrationCommand", source: bottomButtonBar));
            layout.Children.Add(restartButton);

            return layout;
        }

        /// <summary>
        /// Searches from this view up the Parent chain, so the nearest ancestor's resource wins
        /// over outer and application-level ones; returns null when the key is absent.
        /// </summary>
        private Style FindStyle(string key)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                object value;
                // A matching key whose value isn't a Style returns null right away instead of
                // searching further up.
                if (element is VisualElement visual && visual.Resources.TryGetValue(key, out value))
                    return value as Style;
            }

            object appValue = null;
            // Comparing with true treats a missing Application.Current as not found.
            if (Application.Current?.Resources.TryGetValue(key, out appValue) == true)
                return appValue as Style;

            return null;
        }
    }
}
