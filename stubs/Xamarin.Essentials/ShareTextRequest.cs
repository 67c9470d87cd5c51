// Stand-in for Xamarin.Essentials ShareTextRequest: a text or a link to share.
namespace Xamarin.Essentials
{
    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }

        public string Uri { get; set; }
    }
}
