/*
 * A progress row that is rebuilt whenever Current or Total changes. It holds one 10x10 image per
 * step, with dot_checked.png at position Current and dot_unchecked.png everywhere else.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
    /// <summary>
    /// Shows how far a step-by-step flow is: Total dots, the Current one (counted from 1) filled.
    /// </summary>
    public class Dots : ContentView
    {
        public static readonly BindableProperty CurrentProperty = BindableProperty.Create(nameof(Current), typeof(int), typeof(Dots), 0, propertyChanged: (b, o, n) => ((Dots)b).Draw());

        public static readonly BindableProperty TotalProperty = BindableProperty.Create(nameof(Total), typeof(int), typeof(Dots), 0, propertyChanged: (b, o, n) => ((Dots)b).Draw());

        private readonly StackLayout _dots = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 8 };

        public Dots()
        {
            Content = _dots;
        }

        public int Current
        {
            get => (int)GetValue(CurrentProperty);
            set => SetValue(CurrentProperty, value);
        }

        public int Total
        {
            get => (int)GetValue(TotalProperty);
            set => SetValue(TotalProperty, value);
        }

        private void Draw()
        {
            // Clearing first keeps the row at exactly Total images however often either value
            // changes.
            _dots.Children.Clear();
            // Steps count from 1, so a Current of 0 (the default) or above Total checks no dot.
            // For example, Total 4 and Current 2 give unchecked, checked, unchecked, unchecked. A
            // Total of 0 or less leaves the row empty.
            for (var i = 1; i <= Total; i++)
            {
                _dots.Children.Add(new Image { Source = i == Current ? "dot_checked.png" : "dot_unchecked.png", WidthRequest = 10, HeightRequest = 10 });
            }
        }
    }
}
