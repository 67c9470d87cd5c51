/*
 * Data record with a customer's name, type, address, contact and VAT fields, plus GUID references
 * to accountancy, category and VAT rate records; it holds no logic.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services.Contract
{
    public class Customer
    {
        public string CustomerName { get; set; }
        public CustomerTypeEnum CompanyType { get; set; }
        public string AccountancyGuid { get; set; }
        public string CustomerCategoryGuid { get; set; }
        public string StreetName { get; set; }
        public string StreetNumber { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string VATNumber { get; set; }
        public string VATRateGuid { get; set; }
    }
}
