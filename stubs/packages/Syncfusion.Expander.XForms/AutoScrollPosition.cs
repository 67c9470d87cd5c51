// Stand-in for Syncfusion.XForms.Accordion.AutoScrollPosition (not served by NuGet here).
namespace Syncfusion.XForms.Accordion
{
    public enum AutoScrollPosition
    {
        None,
        MakeVisible,
        Top
    }
}
