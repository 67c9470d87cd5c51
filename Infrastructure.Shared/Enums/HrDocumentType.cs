/*
 * Splits HR documents into My (0) and Company (1).
 */
namespace Infrastructure.Shared.Enums
{
    public enum HrDocumentType
    {
        My,
        Company
    }
}
