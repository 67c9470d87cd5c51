/*
 * Builds a NewHrRequest contract from a store HrRequest. The store EndDate is nullable but the
 * contract takes a plain value, so a request without an end date maps to null, just like a null
 * request; no default date is substituted, and Id and the reason description are not carried over.
 */
namespace StaffApp.Core.Services.Mappers
{
    using Contract;
    using Store;

    public static class NewHrRequestMapper
    {

        public static NewHrRequest MapToContract(this Store.HrRequest hrRequest)
        {
            if (hrRequest is null || !hrRequest.EndDate.HasValue)
            {
                return null;
            }

            return new NewHrRequest
            {
                ReferenceGuid = hrRequest.ReferenceGuid,
                StartDate = hrRequest.StartDate,
                ApprovalState = hrRequest.ApprovalState,
                UnavailableReasonGuid = hrRequest.UnavailableReasonGuid,
                EndDate = hrRequest.EndDate.Value,
                Remarks = hrRequest.Remarks
            };
        }
    }
}
