/*
 * Turns a collection of validation messages into its first message, or null when the value is not
 * a string collection or is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public class FirstValidationErrorConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var collection = value as ICollection<string>;

            if (collection == null || collection.Count <= 0) 
                return null;

            // ElementAt(0) works on any ICollection, not only indexable lists.
            return collection.ElementAt(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
