// Stand-in for FFImageLoading.Forms.CachedImage (not served by NuGet here): an Image that also
// carries the transformations and the downsampling wish of the real control. This machine draws no
// pixels, so the image is shown from its Source like any Image.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        public bool DownsampleToViewSize { get; set; }
    }
}
