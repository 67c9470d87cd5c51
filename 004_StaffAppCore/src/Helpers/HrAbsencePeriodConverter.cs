using System;
using System.Globalization;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    /// <summary>
    /// The period of an HR request: "01/07/2024 - 12/07/2024", or the start date alone when it has no
    /// end.
    /// </summary>
    public class HrAbsencePeriodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is HrRequest request))
            {
                return null;
            }
            return request.EndDate.HasValue && request.EndDate.Value.Date != request.StartDate.Date
                ? $"{request.StartDate:dd/MM/yyyy} - {request.EndDate.Value:dd/MM/yyyy}"
                : $"{request.StartDate:dd/MM/yyyy}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
