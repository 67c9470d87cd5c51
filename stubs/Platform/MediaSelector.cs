// Stand-in for the phone's gallery picker (004's StaffApp.Shared.IMediaSelector; no head in the tree has
// one): the gallery is the image (or video) files of CrossMedia.PhotoFolder (the Host's --photos folder), in
// name order; one is picked, or all up to MaxMedia with MultiSelect. An empty folder means the user cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using StaffApp.Shared;

namespace Headless
{
    public class MediaSelector : IMediaSelector
    {
        private static readonly string[] PhotoExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".3gp" };

        public bool MultiSelect { get; set; }

        public int MaxMedia { get; set; }

        public event EventHandler<MediaFile> OnMediaPicked;

        public event EventHandler<IList<MediaFile>> OnMediaPickedCompleted;

        public Task<IList<MediaFile>> PickPhotosAsync() => Task.FromResult(Pick(PhotoExtensions));

        public Task<IList<MediaFile>> PickVideosAsync() => Task.FromResult(Pick(VideoExtensions));

        public void Clean()
        {
        }

        private IList<MediaFile> Pick(string[] extensions)
        {
            var folder = CrossMedia.PhotoFolder;
            var files = folder != null && Directory.Exists(folder)
                ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                : Enumerable.Empty<string>();
            var picked = files.Take(MultiSelect ? (MaxMedia > 0 ? MaxMedia : int.MaxValue) : 1).Select(f => new MediaFile(f)).ToList();
            foreach (var file in picked)
            {
                OnMediaPicked?.Invoke(this, file);
            }
            OnMediaPickedCompleted?.Invoke(this, picked);
            return picked;
        }
    }
}
