/*
 * Converts contract invoice lines into store InvoiceLine objects on enumeration. PlanningMapper
 * calls it for each planning's lines and materializes the result with ToList.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    using Store;

    public static class InvoiceLineMapper
    {
        public static IEnumerable<InvoiceLine> MapToStore(this IEnumerable<Contract.InvoiceLine> invoiceLineContracts)
        {
            if (invoiceLineContracts == null)
            {
                // A null line list yields an empty sequence, which PlanningMapper turns into an
                // empty list rather than null.
                yield break;
            }

            foreach (var invoiceLineContract in invoiceLineContracts)
            {
                // Every field is copied as it is except VATPercentage, which is explicitly
                // converted to decimal for the store model; line order follows the source.
                yield return new InvoiceLine
                {
                    Id = invoiceLineContract.Id,
                    ReferenceGuid = invoiceLineContract.ReferenceGuid,
                    PlanningGuid = invoiceLineContract.PlanningGuid,
                    Amount = invoiceLineContract.Amount,
                    Description = invoiceLineContract.Description,
                    PriceExclVAT = invoiceLineContract.PriceExclVAT,
                    ProductGuid = invoiceLineContract.ProductGuid,
                    ProductType = invoiceLineContract.ProductType,
                    Unit = invoiceLineContract.Unit,
                    VATPercentage = (decimal)invoiceLineContract.VATPercentage,
                    VATPercentageDescription = invoiceLineContract.VATPercentageDescription,
                    VATPercentageGuid = invoiceLineContract.VATPercentageGuid,
                    UseAmountBasedOnWorkedHours = invoiceLineContract.UseAmountBasedOnWorkedHours
                };
            }
        }
    }
}
