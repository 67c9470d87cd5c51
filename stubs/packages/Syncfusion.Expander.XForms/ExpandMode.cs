// Stand-in for Syncfusion.XForms.Accordion.ExpandMode (not served by NuGet here).
namespace Syncfusion.XForms.Accordion
{
    public enum ExpandMode
    {
        Single,
        SingleOrNone,
        Multiple,
        MultipleOrNone
    }
}
