/*
 * Maps product contracts from the backend into store products as a lazily evaluated sequence; a
 * null input yields an empty sequence. Nested translations are mapped through
 * ProductTranslationMapper and copied into a list. Each store product therefore holds its own
 * materialized translations list.
 */
using System.Collections.Generic;
using System.Linq;
using StaffApp.Core.Store;

namespace StaffApp.Core.Services.Mappers
{
    public static class ProductMapper
    {
        /// <summary>
        /// Because of yield, nothing is mapped until the sequence is enumerated; the download job
        /// calls ToList to map once.
        /// </summary>
        public static IEnumerable<Store.Product> MapToStore(this IEnumerable<Services.Contract.Product> productContracts)
        {
            if (productContracts == null)
            {
                yield break;
            }

            foreach (var productContract in productContracts)
            {
                // The VAT percentage is cast to decimal, and a null ProductLabelIds becomes an
                // empty list, so store products always have a label list. Translations are mapped
                // eagerly per product; null translations give an empty list.
                yield return new Store.Product
                {
                    Id = productContract.Id,
                    ReferenceGuid = productContract.ReferenceGuid,
                    Name = productContract.Name,
                    Category = productContract.Category,
                    Unit = productContract.Unit,
                    ImageUrl = productContract.ImageUrl,
                    UnitPrice = productContract.UnitPrice,
                    VATPercentageDescription = productContract.VATPercentageDescription,
                    VATPercentage = (decimal) productContract.VATPercentage,
                    VATPercentageGuid = productContract.VATPercentageGuid,
                    AvailableForResourceApp = productContract.AvailableForResourceApp,
                    Translations = ProductTranslationMapper.MapToStore(productContract.Translations).ToList(),
                    ContractGuid = productContract.ContractGuid,
                    UseContractFiltering = productContract.UseContractFiltering,
                    ProductLabelIds = productContract.ProductLabelIds ?? new List<int>(),
                    Accountancyname = productContract.Accountancyname
                };
            }
        }
    }
}
