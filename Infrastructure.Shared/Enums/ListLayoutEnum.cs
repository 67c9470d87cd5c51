/*
 * Ways a list can be laid out; ToIcon turns each name into its icon file.
 */
namespace Infrastructure.Shared.Enums
{
    public enum ListLayoutEnum
    {
        GroupByDate,
        Detailed,
        Medium,
        Compact
    }
}
