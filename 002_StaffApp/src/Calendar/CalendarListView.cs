/*
 * Builds the cell template for a calendar list. Each cell has an icon on the left, a title with
 * right-side info on top, and optional subtitle rows below, all bound to item properties by name.
 * The HasSubtitle, HasInfoToTheRightSubtitle and HasSubtitleLineTwo flags are read each time the
 * template creates a cell, not bound. When neither subtitle row is shown, the lower rows are left
 * out and the top row is centred vertically instead.
 */
using Xamarin.Forms;

using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.Calendar
{
    class CalendarListView : StandardListView
    {
        public override void InitItemTemplate()
        {
            // The factory runs once per created cell, so every cell gets its own view instances.
            ItemTemplate = new DataTemplate(() =>
            {
                Image img = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 18,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                Label title = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 14,
                    TextColor = App.PrimaryText,
                };
                Label subtitle = new Label()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 12,
                    TextColor = App.PrimaryText,
                    Opacity = 0.55
                };
                Label subtitleLineTwo = new Label()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 12,
                    TextColor = App.AccentedText,
                    Opacity = 0.55
                };
                // The 150 minimum width keeps right-side info readable next to long titles.
                Label info_to_the_right = new Label()
                {
                    Margin = new Thickness(0, 3, 10, 0),
                    FontSize = 12,
                    MinimumWidthRequest = 150,
                    TextColor = App.PrimaryText,
                    VerticalOptions = LayoutOptions.Start
                };
                Label info_to_the_right_subtitle = new Label()
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    FontSize = 12,
                    MinimumWidthRequest = 150,
                    TextColor = App.SecondaryText,
                    VerticalOptions = LayoutOptions.End
                };

                // Binding paths must match property names on the bound items. A missing property
                // leaves the view at its default without an error.
                img.SetBinding(Image.SourceProperty, "ImageSource");
                title.SetBinding(Label.TextProperty, "Title");
                info_to_the_right.SetBinding(Label.TextProperty, "InfoToTheRight");
                // Both the text and the colour of the right-side info come from the item, so each
                // row can colour it differently.
                info_to_the_right.SetBinding(Label.TextColorProperty, "InfoToTheRightColor");
                subtitle.SetBinding(Label.TextProperty, "Subtitle");
                // Visibility is set from the list's flags, not from the items, so it is the same
                // for every row.
                subtitle.IsVisible = HasSubtitle;
                info_to_the_right_subtitle.SetBinding(Label.TextProperty, "InfoToTheRightSubtitle");
                info_to_the_right_subtitle.IsVisible = HasInfoToTheRightSubtitle;
                subtitleLineTwo.SetBinding(Label.TextProperty, "SubtitleLineTwo");
                subtitleLineTwo.IsVisible = HasSubtitleLineTwo;

                StackLayout root = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent
                };

                StackLayout baseline = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 8, 8, 8),
                    BackgroundColor = Color.Transparent
                };
                // The negative right padding of -20 pulls the text column closer to the 52-wide
                // icon column.
                StackLayout img_parent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Padding = new Thickness(16, 3, -20, 0),
                    WidthRequest = 52
                };

                StackLayout box = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    Margin = 0,
                    Spacing = 1
                };

                StackLayout center = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent
                };
                StackLayout titlebox = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent
                };

                img_parent.Children.Add(img);
                center.Children.Add(title);
                center.Children.Add(info_to_the_right);
                titlebox.Children.Add(subtitle);
                titlebox.Children.Add(info_to_the_right_subtitle);
                box.Children.Add(center);
                // The info_to_the_right_subtitle label lives in titlebox. When both subtitles are
                // hidden, titlebox is not added, so that label is not shown even if
                // HasInfoToTheRightSubtitle is true.
                if (subtitle.IsVisible || subtitleLineTwo.IsVisible)
                {
                    box.Children.Add(titlebox);
                    box.Children.Add(subtitleLineTwo);
                }
                else
                {
                    // Without subtitle rows, centring the top row and its box keeps a single-line
                    // cell vertically balanced against the icon.
                    center.VerticalOptions = LayoutOptions.Center;
                    box.VerticalOptions = LayoutOptions.Center;
                }
                baseline.Children.Add(img_parent);
                baseline.Children.Add(box);

                root.Children.Add(baseline);
                return new ViewCell() { View = root };
            });
        }
    }
}
