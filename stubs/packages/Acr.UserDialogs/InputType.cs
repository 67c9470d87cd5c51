// Stand-in for Acr.UserDialogs' InputType (not served by NuGet here): the kind of text a prompt takes.
namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Password
    }
}
