/*
 * Result of SaveHrRequest: a success flag, an error code string and two optional decimal duration
 * figures.
 */
using System;

namespace StaffApp.Core.Services.Contract
{
    public class HrRequestDemandResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }

        public Decimal? AvailableAfterDemand { get; set; }

        public Decimal? DemandedDuration { get; set; }
    }
}
