using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Converters
{
    /// <summary>
    /// Shows a decimal as text in the user's culture and reads typed text back; text that is no number
    /// leaves the value as it was.
    /// </summary>
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as decimal?)?.ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.TryParse(value as string, NumberStyles.Number, culture, out var number) ? (object)number : BindableProperty.UnsetValue;
        }
    }
}
