using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    /// <summary>
    /// The localized text of an enum value, under the key "TypeName_Value" (e.g.
    /// HrRequestApprovalState_Approved). The parameter is a Binding whose Source is a view of the page;
    /// the localizations are those of that view's view model.
    /// </summary>
    public class ValueLocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var localizations = ((parameter as Binding)?.Source as BindableObject)?.BindingContext as IHasLocalizations;
            if (value == null || localizations == null)
            {
                return value?.ToString();
            }
            return localizations.Localizations[$"{value.GetType().Name}_{value}"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
