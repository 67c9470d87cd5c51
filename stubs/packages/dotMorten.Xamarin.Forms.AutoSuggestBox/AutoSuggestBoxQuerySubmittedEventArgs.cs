// Stand-in for dotMorten's AutoSuggestBox (not served by NuGet here): arguments of QuerySubmitted.
using System;

namespace dotMorten.Xamarin.Forms
{
    public class AutoSuggestBoxQuerySubmittedEventArgs : EventArgs
    {
        public AutoSuggestBoxQuerySubmittedEventArgs(string queryText, object chosenSuggestion)
        {
            QueryText = queryText;
            ChosenSuggestion = chosenSuggestion;
        }

        public string QueryText { get; }

        public object ChosenSuggestion { get; }
    }
}
