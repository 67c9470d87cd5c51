/*
 * One-column or two-column layout choice, with values 0 and 1.
 */
namespace StaffApp.Core.Store
{
    public enum LayoutEnum
    {
        OneColumn,
        TwoColumn
    }
}
