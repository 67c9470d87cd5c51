/*
 * Three kinds of contract task, numbered Normal 0, Planned 1 and Meeting 2.
 */
namespace Infrastructure.Shared.Enums
{
    public enum ContractTaskKindEnum
    {
        Normal,
        Planned,
        Meeting
    }
}
