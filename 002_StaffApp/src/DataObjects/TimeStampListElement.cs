/*
 * List row carrying a long time stamp and an integer OriginalIndex.
 */
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.DataObjects
{
    public class TimeStampListElement : StandardListElement
    {
        public long TimeStamp { get; set; }
        public int OriginalIndex { get; set; }
    }
}
