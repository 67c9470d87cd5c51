// Stand-in for Xamarin.Essentials ShareRequestBase: the title of the share sheet.
namespace Xamarin.Essentials
{
    public class ShareRequestBase
    {
        public string Title { get; set; }
    }
}
