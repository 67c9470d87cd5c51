// Stand-in for Telerik's CalendarCell (not served by NuGet here): a cell of the calendar, handed to SetStyleForCell.
namespace Telerik.XamarinForms.Input.Calendar
{
    public class CalendarCell
    {
        public CalendarCellType Type { get; set; }

        public string Text { get; set; }
    }
}
