/*
 * Converts contract-side assigned resources into store AssignedResource objects one at a time,
 * copying each field and deriving HasPhoneNumber; PlanningMapper filters the results by resource
 * type and then hangs the matching attachments on them.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    using Store;

    public static class AssignedResourceMapper
    {
        public static IEnumerable<AssignedResource> MapToStore(this IEnumerable<Contract.AssignedResource> assignedResourceContracts)
        {
            if (assignedResourceContracts == null)
            {
                // This is an iterator method, so nothing runs until the result is enumerated,
                // including this null check; a null source then yields an empty sequence rather
                // than throwing.
                yield break;
            }

            foreach (var assignedResourceContract in assignedResourceContracts)
            {
                // A new object is built on every enumeration, so callers can set further
                // properties before storing it. HasPhoneNumber is true only when MobilePhoneNumber
                // holds non-whitespace text: null, "" or "  " all give false.
                yield return new AssignedResource
                {
                    Name = assignedResourceContract.Name,
                    Id = assignedResourceContract.Id,
                    ReferenceGuid = assignedResourceContract.ReferenceGuid,
                    PlanningGuid = assignedResourceContract.PlanningGuid,
                    PlanningId = assignedResourceContract.PlanningId,
                    ResourceGuid = assignedResourceContract.ResourceGuid,
                    Status = assignedResourceContract.Status,
                    Image = assignedResourceContract.Image,
                    Initials = assignedResourceContract.Initials,
                    IsMainResource = assignedResourceContract.IsMainResource,
                    MobilePhoneNumber = assignedResourceContract.MobilePhoneNumber,
                    HasPhoneNumber = !string.IsNullOrWhiteSpace(assignedResourceContract.MobilePhoneNumber),
                    StatusText = assignedResourceContract.StatusText,
                    Type = assignedResourceContract.Type
                };
            }
        }
    }
}
