using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public class ContactListHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {              
            var multiplier = System.Convert.ToInt32(parameter);

            // Any other value, including null, gives 0, but the parameter has already been parsed
            // by then.
            if (!(value is ICollection<LocationContact> collection))
                return 0;

            return collection.Select(l => l.LinesNeeded).Sum() * multiplier;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
