// Stand-in for Syncfusion.ListView.XForms.AutoFitMode (not served by NuGet here).
namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight
    }
}
