// Stand-in for Syncfusion.XForms.Accordion.DynamicSizeMode (not served by NuGet here).
namespace Syncfusion.XForms.Accordion
{
    public enum DynamicSizeMode
    {
        None,
        Content
    }
}
