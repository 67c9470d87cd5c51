// Stand-in for Telerik's CalendarCellType (not served by NuGet here): what a cell of the calendar shows.
namespace Telerik.XamarinForms.Input.Calendar
{
    public enum CalendarCellType
    {
        Title,
        Header,
        Day
    }
}
