/*
 * List row for a time attest, with an optional month and year and a transfer flag that starts
 * false.
 */
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.DataObjects
{
    public class TimeAttest : StandardListElement
    {
        public int? Month { get; set; }
        public int? Year { get; set; }
        public bool? TransferEnabled { get; set; } = false;
    }
}
