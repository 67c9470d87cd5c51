// Stand-in for Syncfusion.DataSource's GroupDescriptor (not served by NuGet here).
namespace Syncfusion.DataSource
{
    /// <summary>
    /// Groups a list's items by the value of one of their properties.
    /// </summary>
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }
}
