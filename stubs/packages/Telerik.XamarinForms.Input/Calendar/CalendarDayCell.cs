// Stand-in for Telerik's CalendarDayCell (not served by NuGet here): the cell of one day.
using System;

namespace Telerik.XamarinForms.Input.Calendar
{
    public class CalendarDayCell : CalendarCell
    {
        public DateTime Date { get; set; }

        public bool IsFromCurrentMonth { get; set; }

        public bool IsToday { get; set; }

        public bool IsSelected { get; set; }
    }
}
