// Stand-in for Syncfusion.XForms.ComboBox.MultiSelectMode (not served by NuGet here).
namespace Syncfusion.XForms.ComboBox
{
    public enum MultiSelectMode
    {
        None,
        Token,
        Delimiter
    }
}
