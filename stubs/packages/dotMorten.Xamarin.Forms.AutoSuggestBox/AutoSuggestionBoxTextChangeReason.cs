// Stand-in for dotMorten's AutoSuggestBox (not served by NuGet here): why the text of the box changed.
namespace dotMorten.Xamarin.Forms
{
    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput,
        ProgrammaticChange
    }
}
