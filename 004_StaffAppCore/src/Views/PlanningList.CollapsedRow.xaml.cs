/*
 * Builds, in code rather than XAML, the compact row view for one planning entry and returns it as
 * a plain object. A two-row grid holds a coloured status strip down its left edge, a header line
 * with the location name, a separator, the city, two state icons and an arrow, and a thin divider
 * underneath. Every displayed value comes from bindings resolved against whatever BindingContext
 * the row receives, so the method needs no data of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    public partial class PlanningList
    {
        internal object CreateCollapsedRow()
        {
            // With no spacing or padding, the 6-unit strip sits flush against the content and the
            // divider reaches both edges.
            var planningGridCell = new Grid { ColumnSpacing = 0, Margin = new Thickness(0,0,0,0), Padding = new Thickness(0), StyleId = "PlanningGridCell" };

            var planningGridCellColumn1 = new ColumnDefinition { Width = new GridLength(6)};
            planningGridCell.ColumnDefinitions.Add(planningGridCellColumn1);

            var planningGridCellColumn2 = new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)};
            planningGridCell.ColumnDefinitions.Add(planningGridCellColumn2);

            // No child is placed only in this auto column; it only adds to the area that the
            // header and divider span.
            var planningGridCellColumn3 = new ColumnDefinition { Width = GridLength.Auto};
            planningGridCell.ColumnDefinitions.Add(planningGridCellColumn3);

            var planningGridCellRow1 = new RowDefinition { Height = GridLength.Auto};
            planningGridCell.RowDefinitions.Add(planningGridCellRow1);

            var planningGridCellRow2 = new RowDefinition { Height = GridLength.Auto};
            planningGridCell.RowDefinitions.Add(planningGridCellRow2);

            var statusStrip = new BoxView();
            Grid.SetColumn(statusStrip, 0);
            Grid.SetRow(statusStrip, 0);
            // Spanning both rows makes the strip run alongside the header and the divider.
            Grid.SetRowSpan(statusStrip, 2);
            statusStrip.SetBinding(BoxView.BackgroundColorProperty, new Binding("FinishedStatusColor") { Mode = BindingMode.OneWay });

            planningGridCell.Children.Add(statusStrip);

            var stackLayout = new StackLayout() {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 45,
                Padding = new Thickness(0),
                Margin = new Thickness(0,0,10,0),
                Spacing = 0
            };
            // The header spans all three columns, so it overlaps the strip in column 0. The name
            // label's 15-unit left margin keeps the text clear of the 6-unit strip. Because the
            // strip was added first, it stays beneath the header.
            Grid.SetColumn(stackLayout, 0);
            Grid.SetColumnSpan(stackLayout, 3);
            Grid.SetRow(stackLayout, 0);

            // Alpha 222 of 255 gives the name roughly 87% opaque black. The separator and city
            // labels use 99, about 39%.
            var locationNameLabel = new Label() { Margin = new Thickness(15, 0, 0, 0), FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold, TextColor = Color.FromRgba(0, 0, 0, 222), HorizontalOptions = LayoutOptions.Start };
            locationNameLabel.SetBinding(Label.TextProperty, new Binding("LocationName"));
            stackLayout.Children.Add(locationNameLabel);

            var separatorLabel = new Label() { FontSize = 14, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromRgba(0, 0, 0, 99), HorizontalOptions = LayoutOptions.Start, Text = " - ", HorizontalTextAlignment = TextAlignment.Start, };
            stackLayout.Children.Add(separatorLabel);

            // StartAndExpand lets the city label take the leftover width, which pushes the icons
            // and arrow to the right end.
            var cityLabel = new Label() { FontSize = 14, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromRgba(0, 0, 0, 99), HorizontalOptions = LayoutOptions.StartAndExpand, HorizontalTextAlignment = TextAlignment.Start };
            cityLabel.SetBinding(Label.TextProperty, new Binding("LocationCity"));
            stackLayout.Children.Add(cityLabel);

            var inProgressIcon = new Image { Source = ImageSource.FromFile("timer_blue.png"), VerticalOptions = LayoutOptions.Center };
            // When IsInProgress is false, the icon is hidden and the StackLayout gives it no
            // space, so the sync icon and arrow move over to fill the gap.
            inProgressIcon.SetBinding(Image.IsVisibleProperty, new Binding("IsInProgress"));
            inProgressIcon.IsOpaque = true;
            inProgressIcon.WidthRequest = 12;
            inProgressIcon.Margin = new Thickness(0, 0, 12, 0);
            stackLayout.Children.Add(inProgressIcon);

            var notSyncedIcon = new Image { Source = ImageSource.FromFile("SyncProblem2.png"), VerticalOptions = LayoutOptions.Center };
            notSyncedIcon.SetBinding(Image.IsVisibleProperty, new Binding("IsNotSynced"));
            notSyncedIcon.IsOpaque = true;
            notSyncedIcon.WidthRequest = 12;
            notSyncedIcon.Margin = new Thickness(0, 0, 12, 0);
            stackLayout.Children.Add(notSyncedIcon);

            var imageArrow = new Image() { Source = ImageSource.FromFile("ArrowLeft.png"), WidthRequest = 10, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
            stackLayout.Children.Add(imageArrow);

            planningGridCell.Children.Add(stackLayout);

            var divider = new BoxView {
                HeightRequest = 1, BackgroundColor = Color.FromRgba(0xF7, 0xF7, 0xF7, 0xFF),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };
            Grid.SetColumn(divider, 0);
            Grid.SetColumnSpan(divider, 3);
            // Row 1 holds only this 1-unit-high divider, so that auto row stays about one unit
            // tall.
            Grid.SetRow(divider, 1);

            planningGridCell.Children.Add(divider);
            return planningGridCell;
        }
    }
}
