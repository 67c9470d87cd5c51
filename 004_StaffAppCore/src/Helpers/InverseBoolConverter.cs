using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    /// <summary>
    /// True becomes false and false (or no value) becomes true; both ways.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
