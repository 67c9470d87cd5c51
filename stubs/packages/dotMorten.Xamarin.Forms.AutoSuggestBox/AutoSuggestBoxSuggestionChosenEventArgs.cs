// Stand-in for dotMorten's AutoSuggestBox (not served by NuGet here): arguments of SuggestionChosen.
using System;

namespace dotMorten.Xamarin.Forms
{
    public class AutoSuggestBoxSuggestionChosenEventArgs : EventArgs
    {
        public AutoSuggestBoxSuggestionChosenEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }
}
