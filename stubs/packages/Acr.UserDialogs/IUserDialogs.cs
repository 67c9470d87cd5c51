// Stand-in for Acr.UserDialogs' IUserDialogs (not served by NuGet here): the dialogs 002 opens.
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ActionSheet(ActionSheetConfig config);

        void Prompt(PromptConfig config);

        void Alert(string message);
    }
}
