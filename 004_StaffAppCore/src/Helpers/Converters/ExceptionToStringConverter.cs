using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Converters
{
    /// <summary>
    /// The messages of an exception and its inner exceptions, one a line; nothing when there is none.
    /// </summary>
    public class ExceptionToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lines = new System.Collections.Generic.List<string>();
            for (var exception = value as Exception; exception != null; exception = exception.InnerException)
            {
                lines.Add(exception.Message);
            }
            return string.Join(Environment.NewLine, lines);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
