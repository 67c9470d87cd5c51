// Stand-in for FFImageLoading.Transformations.CircleTransformation (not served by NuGet here).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Crops an image to a circle.
    /// </summary>
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
