/*
 * Builds Xamarin.Forms views that show a DetailElement. Each method creates a transparent, padded
 * inner vertical stack of labels, places it inside an outer stack with the App.Blank background,
 * and returns the outer stack. The approval-comment layout shows a title, a subtitle and an
 * optional second subtitle. The note layout shows only the title, drawn in the muted subtitle
 * style. Neither method keeps state, and each call builds new views.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Xamarin.Forms;
using BD=Com.Sage.AllaRix.Reusable.BusinessObjects;

namespace AllaRix.Reusable.BusinessObjects
{
    public static class StackLayoutCreator
    {
        public static StackLayout CreateApprovalRequiredHoursCommentStackLayout(BD.DetailElement detailElement)
        {
            StackLayout parent = new StackLayout()
            {
                BackgroundColor = App.Blank,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0)
            };

            // The inner stack has 15 units of padding on each side, a margin of 10 above and 5
            // below, and 1 unit of spacing between labels.
            StackLayout stack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Spacing = 1,
                Padding = new Thickness(15, 0, 15, 0),
                Margin = new Thickness(0, 10, 0, 5),
            };

            // The title is the only accented label: it is size 16 with a 2-unit bottom gap, while
            // the subtitle lines are size 13, 55% opaque and word-wrapped.
            Label title = new Label()
            {
                Text = detailElement.Title,
                TextColor = App.AccentedText,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 16,
                Margin = new Thickness(0, 0, 0, 2)
            };

            Label subtitle = new Label()
            {
                Text = detailElement.Subtitle,
                TextColor = App.PrimaryText,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                Opacity = 0.55,
                LineBreakMode = LineBreakMode.WordWrap
            };

            Label subtitle2 = new Label()
            {
                Text = detailElement.Subtitle2,
                TextColor = App.PrimaryText,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                Opacity = 0.55,
                LineBreakMode = LineBreakMode.WordWrap
            };

            stack.Children.Add(title);
            // The first subtitle is added even when its text is empty, so its row is always
            // present.
            stack.Children.Add(subtitle);

            // The second subtitle label is always built but is added only when Subtitle2 has text,
            // so a null or empty value adds no extra row.
            if (!string.IsNullOrEmpty(detailElement.Subtitle2))
            {
                stack.Children.Add(subtitle2);
            }

            parent.Children.Add(stack);

            return parent;
        }

        public static StackLayout CreatePostitStackLayout(BD.DetailElement detailElement)
        {
            StackLayout parent = new StackLayout()
            {
                BackgroundColor = App.Blank,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
            };

            StackLayout stack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Spacing = 1,
                Padding = new Thickness(15, 0, 15, 0),
                Margin = new Thickness(0, 10, 0, 5),
            };

            // The element's Title is shown in the subtitle styling (size 13, 55% opacity,
            // wrapping) instead of the accented title style.
            Label data = new Label()
            {
                Text = detailElement.Title,
                TextColor = App.PrimaryText,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                Opacity = 0.55,
                LineBreakMode = LineBreakMode.WordWrap
            };

            stack.Children.Add(data);
            parent.Children.Add(stack);

            return parent;
        }
    }
}
