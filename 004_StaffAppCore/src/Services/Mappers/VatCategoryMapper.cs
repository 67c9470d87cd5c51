/*
 * Maps VAT category contracts into store categories lazily, with a null input giving an empty
 * sequence. The percentage is cast to decimal on the way, so the store keeps a decimal value.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    public static class VatCategoryMapper
    {
        public static IEnumerable<Store.VatCategory> MapToStore(
            this IEnumerable<Services.Contract.VatCategory> vatCategoryContracts)
        {
            if (vatCategoryContracts == null)
            {
                yield break;
            }

            foreach (var vatCategoryContract in vatCategoryContracts)
            {
                yield return new Store.VatCategory
                {
                    Id = vatCategoryContract.Id,
                    ReferenceGuid = vatCategoryContract.ReferenceGuid,
                    Description = vatCategoryContract.Description,
                    Percentage = (decimal) vatCategoryContract.Percentage
                };
            }
        }
    }
}
