/*
 * Copies resource contracts into store resources, one per input item and in the same order, as a
 * lazily evaluated sequence. A null input yields an empty sequence instead of throwing.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    public static class ResourceMapper
    {
        public static IEnumerable<Store.Resource> MapToStore(
            this IEnumerable<StaffApp.Core.Services.Contract.Resource> assignedResourceContracts)
        {
            if (assignedResourceContracts == null)
            {
                yield break;
            }

            foreach (var resourceContract in assignedResourceContracts)
            {
                // Only these five fields are carried over to the store resource.
                yield return new Store.Resource
                {
                    ReferenceGuid = resourceContract.ReferenceGuid,
                    Type = resourceContract.Type,
                    Name = resourceContract.Name,
                    ImageUrl = resourceContract.ImageUrl,
                    Initials = resourceContract.Initials,
                };
            }
        }
    }
}
