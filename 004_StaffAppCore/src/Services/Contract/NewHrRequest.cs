/*
 * Body that SaveHrRequest posts to create an HR request; it has the fields of HrRequest except the
 * numeric Id and the reason description text.
 */
using System;

namespace StaffApp.Core.Services.Contract
{
    public class NewHrRequest
    {
        public string ReferenceGuid { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string UnavailableReasonGuid { get; set; }

        public Infrastructure.Shared.Enums.HrRequestApprovalState ApprovalState { get; set; }

        public string Remarks { get; set; }
    }
}
