/*
 * Plain data holder pairing a planning GUID with an integer distance.
 */
namespace StaffApp.Core.Services.Contract
{
    public class ArrivalNotification
    {
        public string PlanningGuid { get; set; }
        public int DistanceFromLocation { get; set; }
    }
}
