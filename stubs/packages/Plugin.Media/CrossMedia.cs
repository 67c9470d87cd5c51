// Stand-in for Xam.Plugin.Media's CrossMedia (not served by NuGet here): the phone's camera and gallery.
// On this machine a photo is an image file from a folder (PhotoFolder, set by the Host with --photos):
// picking or taking one hands over the first image file there, copied when a directory or name is asked for.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new FolderMedia();

        /// <summary>The folder whose image files stand for the camera and the gallery.</summary>
        public static string PhotoFolder { get; set; }

        private class FolderMedia : IMedia
        {
            private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

            private static string FirstPhoto() => PhotoFolder != null && Directory.Exists(PhotoFolder)
                ? Directory.GetFiles(PhotoFolder).OrderBy(file => file, StringComparer.Ordinal).FirstOrDefault(file => ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                : null;

            public bool IsCameraAvailable => FirstPhoto() != null;

            public bool IsTakePhotoSupported => true;

            public bool IsPickPhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var photo = FirstPhoto();
                return Task.FromResult(photo == null ? null : new MediaFile(photo));
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var photo = FirstPhoto();
                if (photo == null)
                {
                    return Task.FromResult<MediaFile>(null);
                }
                var folder = Path.Combine(Path.GetTempPath(), "camera", options?.Directory ?? "");
                Directory.CreateDirectory(folder);
                var taken = Path.Combine(folder, string.IsNullOrEmpty(options?.Name) ? Path.GetFileName(photo) : options.Name);
                File.Copy(photo, taken, true);
                return Task.FromResult(new MediaFile(taken));
            }
        }
    }
}
