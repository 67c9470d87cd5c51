/*
 * One-way binding converter that passes an image value through as text, substituting BackupImage
 * when it is null, empty or whitespace.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public class BackupImageConverter : IValueConverter
    {
        public string BackupImage { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var img = value?.ToString();

            if (string.IsNullOrWhiteSpace(img))
                return BackupImage;

            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Convert is supported; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
