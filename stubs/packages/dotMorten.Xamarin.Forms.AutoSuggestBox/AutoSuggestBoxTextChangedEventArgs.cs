// Stand-in for dotMorten's AutoSuggestBox (not served by NuGet here): arguments of TextChanged.
using System;

namespace dotMorten.Xamarin.Forms
{
    public class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
        public AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason)
        {
            Reason = reason;
        }

        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }
}
