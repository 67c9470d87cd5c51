// Stand-in for Syncfusion.SfNumericUpDown.XForms.SpinButtonAlignment (not served by NuGet here).
namespace Syncfusion.SfNumericUpDown.XForms
{
    public enum SpinButtonAlignment
    {
        Right,
        Left,
        Both
    }
}
