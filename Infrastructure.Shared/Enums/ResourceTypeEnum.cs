/*
 * Resource kinds, with Unspecified as the default value 0.
 */
namespace Infrastructure.Shared.Enums
{
    public enum ResourceTypeEnum
    {
        Unspecified,
        Person,
        Employee,
        Human,
        Vehicle,
        Material,
        Planning
    }
}
