/*
 * Builds the template for list group headers: a 45-unit-high horizontal row with no spacing,
 * holding a 16-unit light-grey strip followed by a bold blue label that fills the rest and shows
 * the group's key.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;


namespace StaffApp.Core.Views
{
    public partial class PlanningList
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header, so every group gets its own view instances.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 45,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0),
                    Spacing = 0,
                    Padding = new Thickness(0)
                };

                // Shares the label's grey background, so the row reads as one band with a 16-unit
                // indent.
                header.Children.Add(new Label
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    WidthRequest = 16,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start
                });

                var keyLabel = new Label
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#128DD3"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Resolved against each header's binding context, which must expose a Key
                // property.
                keyLabel.SetBinding(Label.TextProperty, "Key");
                header.Children.Add(keyLabel);

                return header;
            });
        }
    }
}
