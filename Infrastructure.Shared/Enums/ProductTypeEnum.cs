/*
 * Product types, numbered by position from FieldBee at 0 to Employee at 3.
 */
namespace Infrastructure.Shared.Enums
{
    public enum ProductTypeEnum
    {
        FieldBee,
        Optimate,
        Beehive,
        Employee
    }
}
