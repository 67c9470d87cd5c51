// Stand-in for Xamarin.Essentials ShareFile: the file of a ShareFileRequest.
namespace Xamarin.Essentials
{
    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath)
            : base(fullPath)
        {
        }
    }
}
