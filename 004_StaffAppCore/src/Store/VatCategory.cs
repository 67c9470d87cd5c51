/*
 * A VAT category record with an identifier, a reference GUID string, a description and a decimal
 * percentage.
 */
namespace StaffApp.Core.Store
{
    public class VatCategory
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public string Description { get; set; }
        public decimal Percentage { get; set; }
    }
}
