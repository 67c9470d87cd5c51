/*
 * Extends the shared list element with a position, a numeric timestamp and a tag naming one of
 * three element kinds.
 */
using System;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.DataObjects
{
    public class TypedListElement : StandardListElement
    {
        public int Index { get; set; }
        public long TimeStamp { get; set; }
        public enum ElementType
        {
            Expense,
            Drivetime,
            KmBook
        }
        /// <summary>
        /// New elements count as Expense until ElemType is set.
        /// </summary>
        public ElementType ElemType { get; set; } = ElementType.Expense;
    }
}
