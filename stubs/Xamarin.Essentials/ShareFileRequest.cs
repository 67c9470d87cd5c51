// Stand-in for Xamarin.Essentials ShareFileRequest: a file to share.
namespace Xamarin.Essentials
{
    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }
}
