/*
 * Maps contract product labels to store ProductLabel objects holding only Id and Name. Results are
 * produced lazily in source order, and a null input list produces an empty sequence when
 * enumerated.
 */
namespace StaffApp.Core.Services.Mappers
{
    using System.Collections.Generic;

    public static class ProductLabelMapper
    {
        public static IEnumerable<Store.ProductLabel> MapToStore(
            this IEnumerable<Contract.ProductLabel> productLabelContracts)
        {
            if (productLabelContracts == null)
            {
                yield break;
            }

            foreach (var productLabelContract in productLabelContracts)
            {
                yield return new Store.ProductLabel
                {
                    Id = productLabelContract.Id,
                    Name = productLabelContract.Name
                };
            }
        }
    }
}
