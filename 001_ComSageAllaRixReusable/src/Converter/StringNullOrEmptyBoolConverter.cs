/*
 * One-way binding converter that gives true only for a string with at least one non-whitespace
 * character, and false for null, blank or non-string values. Converting back throws.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using System;
    using Xamarin.Forms;

    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Public Methods
    }
}
