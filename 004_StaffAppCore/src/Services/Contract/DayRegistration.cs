/*
 * Data record of a start time, an end time and a break duration.
 */
using System;
namespace StaffApp.Core.Services.Contract
{
    public class DayRegistration
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan BreakTime { get; set; }
    }
}
