// Stand-in for Telerik's CalendarSelectionChangedEventArgs (not served by NuGet here): the date selected before and now.
using Telerik.XamarinForms.Common;

namespace Telerik.XamarinForms.Input
{
    public class CalendarSelectionChangedEventArgs<T> : ValueChangedEventArgs<T>
    {
        public CalendarSelectionChangedEventArgs(T previousValue, T newValue) : base(previousValue, newValue)
        {
        }
    }
}
