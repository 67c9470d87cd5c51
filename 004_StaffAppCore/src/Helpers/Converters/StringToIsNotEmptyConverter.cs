/*
 * Gives a bool for bindings such as visibility: null, non-string values, "" and white space alone
 * all give false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Converters
{
    /// <summary>
    /// True when the text holds more than white space.
    /// </summary>
    public class StringToIsNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only: a TwoWay binding throws here when the target writes back.
            throw new NotImplementedException();
        }
    }
}
