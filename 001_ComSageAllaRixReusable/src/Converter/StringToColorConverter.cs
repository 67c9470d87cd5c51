/*
 * Binding converter from a color string. Null or empty gives black, the word Accent gives the
 * platform accent color, and any other text is parsed by Color.FromHex.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using global::System;
    using System.Globalization;
    using Xamarin.Forms;

    public class StringToColorConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value?.ToString())
            {
                case "":
                case null:
                    return Color.Black;
                case "Accent":
                    return Color.Accent;
                default:
                    return Color.FromHex(value.ToString());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always yields null.
            return null;
        }

        #endregion Public Methods
    }
}
