using Xamarin.Forms;

namespace StaffApp
{
    /// <summary>
    /// The display page of an expense or a travel: a <see cref="DetailPage"/> whose toolbar carries
    /// the accounting, forward and delete items that are set.
    /// </summary>
    public class RefundDisplayPage : DetailPage
    {
        public ToolbarItem AccountingItem { get; set; }

        public ToolbarItem ForwardItem { get; set; }

        public ToolbarItem DeleteItem { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            foreach (var item in new[] { AccountingItem, ForwardItem, DeleteItem })
            {
                if (item != null && !ToolbarItems.Contains(item))
                {
                    ToolbarItems.Add(item);
                }
            }
        }
    }
}
