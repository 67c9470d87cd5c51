/*
 * Holds an HR request over a start date and an optional end date. It also records a reason given
 * by GUID and description, an approval state, remarks and a flag for new entries.
 */
using Infrastructure.Shared.Enums;
using System;

namespace StaffApp.Core.Store
{
    public class HrRequest
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string UnavailableReasonGuid { get; set; }
        public string UnavailableReasonDescription { get; set; }
        public HrRequestApprovalState ApprovalState { get; set; }
        public string Remarks { get; set; }
        public bool IsNew { get; set; }
    }
}
