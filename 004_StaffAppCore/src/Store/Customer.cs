/*
 * Describes a customer by name, company type, address, phone, email and VAT number, with GUID
 * string references to an accountancy record, a customer category and a VAT rate.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Store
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
