/*
 * Maps contract HR requests into store HrRequest objects lazily, copying identity, approval state,
 * dates, remarks and unavailability reason fields unchanged. NewHrRequestMapper goes the other
 * way, from a store HrRequest to a NewHrRequest contract.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    public static class HrRequestMapper
    {
        public static IEnumerable<Store.HrRequest> MapToStore(
            this IEnumerable<Contract.HrRequest> hrAbsenceContracts)
        {
            if (hrAbsenceContracts == null)
            {
                // Nothing runs until enumeration; a null list then yields no items.
                yield break;
            }

            foreach (var hrAbsenceContract in hrAbsenceContracts)
            {
                yield return new Store.HrRequest
                {
                    Id = hrAbsenceContract.Id,
                    ReferenceGuid = hrAbsenceContract.ReferenceGuid,
                    ApprovalState = hrAbsenceContract.ApprovalState,
                    EndDate = hrAbsenceContract.EndDate,
                    Remarks = hrAbsenceContract.Remarks,
                    StartDate = hrAbsenceContract.StartDate,
                    UnavailableReasonDescription = hrAbsenceContract.UnavailableReasonDescription,
                    UnavailableReasonGuid = hrAbsenceContract.UnavailableReasonGuid
                };
            }
        }
    }
}
