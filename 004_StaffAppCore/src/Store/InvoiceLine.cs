/*
 * Represents one invoice line, linked to a planning and a product by GUID. It holds a description,
 * unit, amount and price excluding VAT, the VAT rate as value, GUID and description, and flags for
 * new lines and for amounts based on worked hours.
 */
namespace StaffApp.Core.Store
{
    public class InvoiceLine
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public string PlanningGuid { get; set; }
        public string ProductGuid { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public decimal Amount { get; set; }
        public decimal PriceExclVAT { get; set; }
        public decimal VATPercentage { get; set; }
        public string VATPercentageGuid { get; set; }
        public string VATPercentageDescription { get; set; }
        public int ProductType { get; set; }
        public bool IsNew { get; set; }
        public bool UseAmountBasedOnWorkedHours { get; set; }
    }
}
