/*
 * Shows a stored UTC DateTime as local date and time text. Anything that is not a DateTime gives
 * null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Converters
{
    /// <summary>
    /// A UTC time as the local date and time, e.g. "03/07/2024 14:05:09".
    /// </summary>
    public class UtcDateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // SpecifyKind only relabels the value as UTC, so ToLocalTime converts it even when its
            // Kind was Local or Unspecified. The "/" and ":" in the format are the culture's
            // separators, so de-DE gives "03.07.2024 14:05:09".
            return value is DateTime date ? DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss", culture) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
