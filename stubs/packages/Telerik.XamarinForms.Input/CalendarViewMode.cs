// Stand-in for Telerik's CalendarViewMode (not served by NuGet here): a month of days or a year of months.
namespace Telerik.XamarinForms.Input
{
    public enum CalendarViewMode
    {
        Month,
        Year
    }
}
