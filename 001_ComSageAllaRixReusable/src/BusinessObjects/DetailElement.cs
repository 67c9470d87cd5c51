/*
 * Represents one list row that adds two more subtitles and a content type (pdf by default) to
 * StandardListElement, and builds its Xamarin.Forms view on demand. Reading ListStackLayout runs
 * the replaceable StackLayoutCreation delegate, so each read produces a new view tree, and callers
 * can assign their own builder. The default builder places a 36-high image in a fixed-width left
 * column. To its right is a column with the title row (title plus optional right-hand info), an
 * optional subtitle row and an optional second subtitle. Sections whose text is empty are left
 * out.
 */
using System;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    public class DetailElement : StandardListElement
    {
        public string Subtitle2 { get; set; }
        public string Subtitle3 { get; set; }
        public WebContentType Type { get; set; } = WebContentType.pdf;

        public StackLayout ListStackLayout
        {
            get => StackLayoutCreation(this);
        }

        /// <summary>
        /// The element arrives as a parameter because a property initializer cannot refer to this.
        /// A replacement delegate receives the same element.
        /// </summary>
        public Func<DetailElement, StackLayout> StackLayoutCreation { get; set; } = delegate (DetailElement detailElement)
        {
            var image = new Image
            {
                Source = detailElement.ImageSource,
                Aspect = Aspect.AspectFit,
                HeightRequest = 36,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var title = new Label
            {
                Text = detailElement.Title,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 16,
                TextColor = App.PrimaryText
            };


            // Outer vertical wrapper that ends up holding only LayoutTwo.
            var LayoutOne = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent
            };

            // Horizontal row that puts the image column and the text column side by side.
            var LayoutTwo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 8, 8, 8),
                BackgroundColor = Color.Transparent
            };

            // Fixed 52-wide left column, inset 16 from the left, that holds only the image.
            var LayoutImageAndInfoToTheRight = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(16, 3, -5, 0),
                WidthRequest = 52

            };

            // Spacing 1 keeps the stacked text lines close together.
            var LayoutInfocombination = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                Spacing = 1
            };

            // The title goes into this row first, and the right-hand info is appended later, so
            // both share one line.
            var LayoutLabelAndText = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent
            };


            LayoutImageAndInfoToTheRight.Children.Add(image);
            LayoutLabelAndText.Children.Add(title);
            LayoutInfocombination.Children.Add(LayoutLabelAndText);

            // Subtitle2 is checked only inside this branch, so a Subtitle2 with an empty Subtitle
            // is never shown.
            if (!string.IsNullOrEmpty(detailElement.Subtitle))
            {
                var LayoutSubtitle = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent
                };

                var subtitle = new Label
                {
                    Text = detailElement.Subtitle,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 12,
                    TextColor = App.PrimaryText,
                    Opacity = 0.55
                };

                // The second subtitle uses the accent colour and is added straight to the text
                // column, not wrapped in its own row.
                var subtitle2 = new Label
                {
                    Text = detailElement.Subtitle2,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 12,
                    TextColor = App.AccentedText,
                    Opacity = 0.55
                };

                LayoutSubtitle.Children.Add(subtitle);
                LayoutInfocombination.Children.Add(LayoutSubtitle);
                if (!string.IsNullOrEmpty(detailElement.Subtitle2))
                {

                    LayoutInfocombination.Children.Add(subtitle2);
                }
            }

            // The info label keeps a minimum width of 150 and aligns to the top beside the title.
            if (!string.IsNullOrEmpty(detailElement.InfoToTheRight))
            {
                var infoToTheRight = new Label()
                {
                    Text = detailElement.InfoToTheRight,
                    Margin = new Thickness(0, 3, 10, 0),
                    FontSize = 12,
                    TextColor = App.PrimaryText,
                    MinimumWidthRequest = 150,
                    VerticalOptions = LayoutOptions.Start

                };
                LayoutLabelAndText.Children.Add(infoToTheRight);
            }

            // The order of adding sets the left-to-right order: image column, then text.
            LayoutTwo.Children.Add(LayoutImageAndInfoToTheRight);
            LayoutTwo.Children.Add(LayoutInfocombination);

            LayoutOne.Children.Add(LayoutTwo);
            return LayoutOne;
        };
    }
}
