/*
 * Computes a list height as item count times one more than the parameter; e.g. 4 items with
 * parameter 40 give 164, and a null or non-collection value gives 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public class ListHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = (value as System.Collections.ICollection)?.Count ?? 0;
            var multiplier = System.Convert.ToInt32(parameter);
            return count * (multiplier + 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
