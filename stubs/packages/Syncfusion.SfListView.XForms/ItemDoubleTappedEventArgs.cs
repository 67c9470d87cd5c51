// Stand-in for Syncfusion.ListView.XForms.ItemDoubleTappedEventArgs (not served by NuGet here).
using System;

namespace Syncfusion.ListView.XForms
{
    public class ItemDoubleTappedEventArgs : EventArgs
    {
        public ItemDoubleTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }
}
