/*
 * Ways of payment: none, cash, card, or cash paid afterwards.
 */
namespace Infrastructure.Shared.Enums
{
    public enum PaymentMethod
    {
        None,
        Cash,
        Card,
        AfterwardsInCash
    }
}
