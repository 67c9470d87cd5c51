namespace StaffApp.Core.Services.Contract
{
    /// <summary>
    /// VAT rate entry whose values are copied into invoice lines.
    /// </summary>
    public class VatCategory
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public string Description { get; set; }
        public double Percentage { get; set; }
    }
}
