// Stand-in for Syncfusion.DataSource's DataSource (not served by NuGet here).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syncfusion.DataSource
{
    /// <summary>
    /// The items of a list as they are shown: in source order, or, with a group descriptor, each
    /// group (in order of its first item) followed by its items.
    /// </summary>
    public class DataSource
    {
        public IEnumerable Source { get; set; }

        public IList<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        public IList<object> DisplayItems
        {
            get
            {
                var items = Source?.Cast<object>().ToList() ?? new List<object>();
                var descriptor = GroupDescriptors.FirstOrDefault();
                if (descriptor == null)
                {
                    return items;
                }
                var groups = new List<GroupResult>();
                foreach (var item in items)
                {
                    var key = item?.GetType().GetProperty(descriptor.PropertyName)?.GetValue(item);
                    var group = groups.FirstOrDefault(g => Equals(g.Key, key));
                    if (group == null)
                    {
                        group = new GroupResult(key);
                        groups.Add(group);
                    }
                    group.Items.Add(item);
                }
                return groups.SelectMany(g => new object[] { g }.Concat(g.Items)).ToList();
            }
        }
    }
}
