/*
 * Enumerates exactly two refund kinds: travel and expense.
 */
namespace StaffApp.DataObjects
{
    public enum RefundType
    {
        travel,
        expense
    }
}
