/*
 * Exposes a settable IsValid flag for objects tracking validation state.
 */
namespace StaffApp.Core.Helpers.Validations
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
