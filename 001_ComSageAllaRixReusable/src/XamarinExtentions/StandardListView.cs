/*
 * A list view whose cells show an image, a title with right-hand info, and optional subtitle
 * lines, each bound by property name to its item. The constructor sets only colours and spacing.
 * Callers set the three Has flags and then call InitItemTemplate, because the template reads those
 * flags whenever a cell is built.
 */
using Xamarin.Forms;

using Com.Sage.AllaRix.Reusable.AppCommons;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class StandardListView : ListView
    {
        public bool HasSubtitle { get; set; }

        public bool HasSubtitleLineTwo { get; set; }

        public bool HasInfoToTheRightSubtitle { get; set; }

        public StandardListView()
        {
            BackgroundColor = App.Blank;

            SeparatorVisibility = SeparatorVisibility.None;
            // Cells differ in height with the number of visible subtitle lines, so rows must size
            // to their content.
            HasUnevenRows = true;
            Margin = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// The constructor does not call this, so cells use this layout only after it has been
        /// called.
        /// </summary>
        public virtual void InitItemTemplate()
        {
            // This factory runs for each new cell, so the Has flags are read at that moment.
            // Changing them later affects only cells built afterwards.
            ItemTemplate = new DataTemplate(() =>
            {
                Image img = new Image { Aspect = Aspect.AspectFit, HeightRequest = 36,VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand };
                Label lblTitle = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 16, TextColor = App.PrimaryText};
                Label lblSubtitle = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 12, TextColor = App.PrimaryText, Opacity = 0.55 };
                Label lblSubtitleLineTwo = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 12, TextColor = App.AccentedText, Opacity = 0.55 };
                Label lblInfoRight = new Label { FontSize = 12, TextColor = App.PrimaryText, Margin = new Thickness(0, 3, 10, 0), MinimumWidthRequest=150, VerticalOptions = LayoutOptions.Start };
                Label lblInfoRightSubtitle = new Label { FontSize = 12, TextColor = App.SecondaryText, Margin = new Thickness(0, 0, 10, 0), MinimumWidthRequest = 150, VerticalOptions = LayoutOptions.End };

                //Set Bindings
                img.SetBinding(Image.SourceProperty, "ImageSource");
                // Binding paths are property names looked up on each item. An item that lacks one
                // leaves that label or image empty.
                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblInfoRight.SetBinding(Label.TextProperty, "InfoToTheRight");
                // The item also supplies the right-hand info colour, and this binding replaces the
                // PrimaryText colour set above.
                lblInfoRight.SetBinding(Label.TextColorProperty, "InfoToTheRightColor");
                lblSubtitle.SetBinding(Label.TextProperty, "Subtitle");
                lblSubtitle.IsVisible = HasSubtitle;
                lblInfoRightSubtitle.SetBinding(Label.TextProperty, "InfoToTheRightSubtitle");
                lblInfoRightSubtitle.IsVisible = HasInfoToTheRightSubtitle;
                lblSubtitleLineTwo.SetBinding(Label.TextProperty, "SubtitleLineTwo");
                lblSubtitleLineTwo.IsVisible = HasSubtitleLineTwo;

                //Set Layouts
                StackLayout cell = new StackLayout { Orientation = StackOrientation.Vertical,BackgroundColor = Color.Transparent };
                StackLayout innerCell = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0,8,8,8), BackgroundColor = Color.Transparent };
                StackLayout imgLayout = new StackLayout { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = new Thickness(16,3,-5,0), WidthRequest = 52  };
                StackLayout labelLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent, Margin = new Thickness(0), Spacing =1  };
                StackLayout subtitleLayoutOne = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.Transparent };
                StackLayout subtitleLayoutTwo = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.Transparent };

                imgLayout.Children.Add(img);
                subtitleLayoutOne.Children.Add(lblTitle);
                subtitleLayoutOne.Children.Add(lblInfoRight);
                subtitleLayoutTwo.Children.Add(lblSubtitle);
                // The right-hand subtitle sits in the second row, so it appears only when the
                // check below adds that row, whatever HasInfoToTheRightSubtitle says.
                subtitleLayoutTwo.Children.Add(lblInfoRightSubtitle);
                labelLayout.Children.Add(subtitleLayoutOne);
                // Example: with HasSubtitle and HasSubtitleLineTwo both false, only the title row
                // is added and it is centred vertically. If either flag is true, both the second
                // row and line two are added, and each shows only if its own flag is set.
                if (lblSubtitle.IsVisible || lblSubtitleLineTwo.IsVisible)
                {
                    labelLayout.Children.Add(subtitleLayoutTwo);
                    labelLayout.Children.Add(lblSubtitleLineTwo);
                }else
                {
                    subtitleLayoutOne.VerticalOptions = LayoutOptions.Center;
                    labelLayout.VerticalOptions = LayoutOptions.Center;
                }
                innerCell.Children.Add(imgLayout);
                innerCell.Children.Add(labelLayout);
                cell.Children.Add(innerCell);

                return new ViewCell{View=cell};
            });
        }
    }
}
