/*
 * A half-transparent white layer that fills its parent absolute layout and shows a text label and
 * a running spinner at fixed proportional spots.
 */
using Xamarin.Forms;
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class LoadingOverlay : AbsoluteLayout
    {
        public LoadingOverlay(string loadingText)
        {
            BackgroundColor = new Color(1, 1, 1, 0.5);

            // The proportional bounds of 0, 0, 1, 1 with all flags set make the overlay cover the
            // whole parent.
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);

            var label = new Label { Text = loadingText };
            // Proportional X puts the left edge at X times the free width, so 0.7 with width 0.5
            // starts at 0.35 of the width.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0.7, 0.5, 0.5, 0.05));
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
            Children.Add(label);

            var indicator = new ActivityIndicator { IsRunning = true };

            AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.55, 0.5, 0.05));
            AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.All);
            Children.Add(indicator);
        }
    }
}
