/*
 * The approval state of an HR request. HrApprovedToColorConverter shows Approved as green, Refused
 * as red and any other state as orange.
 */
namespace Infrastructure.Shared.Enums
{
    public enum HrRequestApprovalState
    {
        RequestedByPerson,
        Approved,
        Refused
    }
}
