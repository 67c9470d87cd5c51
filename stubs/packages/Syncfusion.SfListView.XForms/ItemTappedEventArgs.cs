// Stand-in for Syncfusion.ListView.XForms.ItemTappedEventArgs (not served by NuGet here).
using System;

namespace Syncfusion.ListView.XForms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }
}
