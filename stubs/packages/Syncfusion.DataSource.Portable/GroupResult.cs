// Stand-in for Syncfusion.DataSource's group rows (not served by NuGet here).
using System.Collections.Generic;

namespace Syncfusion.DataSource
{
    /// <summary>
    /// One group of a grouped list: the shared value (Key, what a group header binds to) and its items.
    /// </summary>
    public class GroupResult
    {
        public GroupResult(object key)
        {
            Key = key;
        }

        public object Key { get; }

        public IList<object> Items { get; } = new List<object>();

        public int Count => Items.Count;
    }
}
