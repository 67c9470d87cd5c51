/*
 * An invoice line tied to a planning by PlanningGuid and to a product by ProductGuid, with
 * quantity, unit, net price and VAT data.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services.Contract
{
    /// <summary>
    /// Represents an invoice line for the customer of this planning.
    /// </summary>
    public class InvoiceLine
    {
        public virtual int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        public string PlanningGuid { get; set; }
        public string ProductGuid { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Amount and price are decimal but VATPercentage is double, so copying a line into
        /// InvoiceLineRegistration, whose VATPercentage is decimal, needs an explicit conversion
        /// such as (decimal)21.0.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal PriceExclVAT { get; set; }
        public double VATPercentage { get; set; }
        public string VATPercentageGuid { get; set; }
        public string VATPercentageDescription { get; set; }
        public int ProductType { get; set; }
        public bool UseAmountBasedOnWorkedHours { get; set; }
    }
}
