/*
 * Behavior for a Syncfusion SfListView that scrolls the list to a newly selected item. Attaching
 * stores the list and subscribes to its PropertyChanged event. Each SelectedItem change looks the
 * item up in the displayed items and scrolls to that row.
 */
using Syncfusion.ListView.XForms;
using System.ComponentModel;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public class ScrollToSelectionBehavior : Behavior<SfListView>
    {
        private SfListView _listView = null;

        protected override void OnAttachedTo(SfListView bindable)
        {
            this._listView = bindable;
            this._listView.PropertyChanged += this.ListView_PropertyChanged;
            base.OnAttachedTo(bindable);
        }

        void ListView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                if (this._listView != null)
                {
                    var selectedIndex = this._listView.DataSource.DisplayItems.IndexOf(this._listView.SelectedItem);
                    // -1 means the selected item is not among the displayed items, so there is no
                    // row to scroll to.
                    if (selectedIndex == -1)
                    {
                        return;
                    }

                    // Only a LinearLayout is scrolled; other layout managers leave the list where
                    // it is.
                    var linearLayout = this._listView.LayoutManager as LinearLayout;
                    linearLayout?.ScrollToRowIndex(selectedIndex, false);
                }

            }
        }
    }
}
