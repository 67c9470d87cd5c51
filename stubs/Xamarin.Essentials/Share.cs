// Stand-in for Xamarin.Essentials Share: this machine has no share sheet and says what would be shared.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[Share] would share \"{request.Title}\": {request.Text ?? request.Uri}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[Share] would share \"{request.Title}\": file {request.File?.FullPath ?? throw new ArgumentException("File is null")}");
            return Task.CompletedTask;
        }
    }
}
