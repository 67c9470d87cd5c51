/*
 * Copies a store Customer into a contract Customer, carrying name, address, contact, VAT and
 * category fields one to one. A null customer maps to null instead of throwing, and no field is
 * validated or transformed on the way.
 */
namespace StaffApp.Core.Services.Mappers
{
    using Services.Contract;

    public static class CustomerMapper
    {
        public static Customer MapToContract(this Store.Customer customer)
        {
            if (customer == null)
            {
                return null;
            }

            return new Customer
            {
                CustomerName = customer.CustomerName,
                AccountancyGuid = customer.AccountancyGuid,
                City = customer.City,
                CompanyType = customer.CompanyType,
                CustomerCategoryGuid = customer.CustomerCategoryGuid,
                Email = customer.Email,
                Phone = customer.Phone,
                PostalCode = customer.PostalCode,
                StreetName = customer.StreetName,
                StreetNumber = customer.StreetNumber,
                VATNumber = customer.VATNumber,
                VATRateGuid = customer.VATRateGuid
            };
        }
    }
}
