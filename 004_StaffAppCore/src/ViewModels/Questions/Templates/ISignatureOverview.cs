/*
 * Accepts a signature as a string through SetValue.
 */
namespace StaffApp.Core.ViewModels.Questions.Templates
{
    public interface ISignatureOverview
    {
        void SetValue(string signature);
    }
}
