// Stand-in for Syncfusion.ListView.XForms.LayoutBase (not served by NuGet here).
namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Arranges the rows of an SfListView.
    /// </summary>
    public abstract class LayoutBase
    {
        internal SfListView ListView { get; set; }
    }
}
