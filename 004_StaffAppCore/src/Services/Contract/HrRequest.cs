/*
 * An HR request as GetHrRequests returns it: a start date with an optional end date, an
 * unavailability reason by GUID and text, an approval state and remarks.
 */
using System;

namespace StaffApp.Core.Services.Contract
{
    public class HrRequest
    {
        public int Id { get; set; }

        public string ReferenceGuid { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Nullable, so a request can carry only a start date.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public string UnavailableReasonGuid { get; set; }

        public string UnavailableReasonDescription { get; set; }

        public Infrastructure.Shared.Enums.HrRequestApprovalState ApprovalState { get; set; }

        public string Remarks { get; set; }
    }
}
