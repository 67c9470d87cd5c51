// Stand-in for Syncfusion.ListView.XForms.LinearLayout (not served by NuGet here).
namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Rows one below the other.
    /// </summary>
    public class LinearLayout : LayoutBase
    {
        /// <summary>
        /// Scrolls the list until the row at the index (counted in DataSource.DisplayItems) is in view.
        /// </summary>
        public void ScrollToRowIndex(int rowIndex, bool disableAnimation = false)
        {
            ListView?.ScrollToRow(rowIndex, !disableAnimation);
        }
    }
}
