// Stand-in for Acr.UserDialogs' PromptResult (not served by NuGet here): whether OK was pressed, and the text.
namespace Acr.UserDialogs
{
    public class PromptResult
    {
        public PromptResult(bool ok, string value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }

        public string Value { get; }
    }
}
