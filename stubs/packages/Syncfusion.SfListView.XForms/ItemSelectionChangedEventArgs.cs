// Stand-in for Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs (not served by NuGet here).
using System;
using System.Collections.Generic;

namespace Syncfusion.ListView.XForms
{
    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; } = new List<object>();

        public IList<object> RemovedItems { get; } = new List<object>();
    }
}
