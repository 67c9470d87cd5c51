using System;
using System.Globalization;
using Infrastructure.Shared.Enums;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    /// <summary>
    /// The colour of an HR request's approval state: green when approved, red when refused, orange
    /// while it waits.
    /// </summary>
    public class HrApprovedToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case HrRequestApprovalState.Approved:
                    return Color.FromHex("#4CAF50");
                case HrRequestApprovalState.Refused:
                    return Color.FromHex("#F44336");
                default:
                    return Color.FromHex("#FF9800");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
