// Stand-in for FFImageLoading.Work.ITransformation (not served by NuGet here).
namespace FFImageLoading.Work
{
    /// <summary>
    /// A change applied to an image before it is shown; Key tells transformations apart.
    /// </summary>
    public interface ITransformation
    {
        string Key { get; }
    }
}
