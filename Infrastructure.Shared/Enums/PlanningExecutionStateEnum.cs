/*
 * Declares an enum with no members, so only its default value 0 exists.
 */
namespace Infrastructure.Shared.Enums
{
    public enum PlanningExecutionStateEnum
    {
    }
}
