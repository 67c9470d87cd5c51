// Stand-in for Syncfusion.ListView.XForms.SelectionMode (not served by NuGet here).
namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple
    }
}
