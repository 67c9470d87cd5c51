// Stand-in for Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown (not served by NuGet here).
// A number entry between a "-" and a "+" button: the buttons step the value by one, typed text is read
// as soon as it is a number in range (and, when the entry is left, brought into range); the value stays within Minimum and Maximum and is rounded to MaximumDecimalDigits.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public class SfNumericUpDown : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay, coerceValue: (b, v) => ((SfNumericUpDown)b).Coerce((double)v), propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ShowValue());

        private readonly Entry _entry = new Entry { Keyboard = Keyboard.Numeric };

        public SfNumericUpDown()
        {
            // The "-" and "+" buttons always sit left and right of the entry, whatever
            // SpinButtonAlignment holds. AllowNull is never read, so an emptied entry falls back
            // to the last value; in the Syncfusion control both properties take effect.
            var down = new Button { Text = "-" };
            var up = new Button { Text = "+" };
            down.Clicked += (s, e) => Value -= 1;
            up.Clicked += (s, e) => Value += 1;
            _entry.TextChanged += (s, e) =>
            {
                if (TryRead(out var typed) && typed >= Minimum && typed <= Maximum)
                {
                    Value = typed;
                }
            };
            _entry.Unfocused += (s, e) => ReadEntry();
            _entry.Completed += (s, e) => ReadEntry();
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { down, _entry, up } };
            ShowValue();
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum { get; set; } = double.MinValue;

        public double Maximum { get; set; } = double.MaxValue;

        public int MaximumDecimalDigits { get; set; } = 2;

        public bool AllowNull { get; set; }

        public bool EnableGroupSeparator { get; set; }

        public SpinButtonAlignment SpinButtonAlignment { get; set; }

        public double FontSize
        {
            get => _entry.FontSize;
            set => _entry.FontSize = value;
        }

        public Color TextColor
        {
            get => _entry.TextColor;
            set => _entry.TextColor = value;
        }

        public TextAlignment TextAlignment
        {
            get => _entry.HorizontalTextAlignment;
            set => _entry.HorizontalTextAlignment = value;
        }

        private double Coerce(double value)
        {
            return Math.Round(Math.Max(Minimum, Math.Min(Maximum, value)), Math.Max(0, Math.Min(15, MaximumDecimalDigits)));
        }

        private void ReadEntry()
        {
            if (TryRead(out var typed))
            {
                Value = typed;
            }
            ShowValue();
        }

        private bool TryRead(out double typed)
        {
            return double.TryParse(_entry.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed);
        }

        private void ShowValue()
        {
            _entry.Text = Value.ToString(EnableGroupSeparator ? "N" + MaximumDecimalDigits : "F" + MaximumDecimalDigits, CultureInfo.CurrentCulture);
        }
    }
}
