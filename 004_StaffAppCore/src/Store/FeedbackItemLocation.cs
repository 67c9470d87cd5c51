/*
 * Tags a feedback item with Start (0) or Stop (1).
 */
namespace StaffApp.Core.Store
{
    public enum FeedbackItemLocation
    {
        Start,
        Stop
    }
}
