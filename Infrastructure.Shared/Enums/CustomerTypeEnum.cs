/*
 * Customer categories, numbered by declaration order from Individual 0 to AllCompany 9.
 */
namespace Infrastructure.Shared.Enums
{
    public enum CustomerTypeEnum
    {
        Individual,
        OneManBusiness,
        Company,
        Association,
        PublicAdministration,
        Credit,
        B2B,
        B2C,
        Cash,
        AllCompany
    }
}
