/*
 * Extends the shared list element with a row identifier and an info flag that stays false unless a
 * caller sets it.
 */
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StaffApp.Constants;

namespace StaffApp.Calendar
{
    public class CalendarListElement : StandardListElement
    {
        public string RowId { get; set; }

        public bool IsInfo { get; set; } = false;
    }
}
