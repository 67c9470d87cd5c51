// Stand-in for dotMorten's AutoSuggestBox (not served by NuGet here): the handler type of its events; the sender is the box.
namespace dotMorten.Xamarin.Forms
{
    public delegate void AutoSuggestBoxEventHandler<TEventArgs>(AutoSuggestBox sender, TEventArgs args);
}
