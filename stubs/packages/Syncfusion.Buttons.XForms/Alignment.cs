// Stand-in for Syncfusion.XForms.Buttons.Alignment (not served by NuGet here).
namespace Syncfusion.XForms.Buttons
{
    public enum Alignment
    {
        Start,
        End,
        Top,
        Bottom,
        Left,
        Right
    }
}
