/*
 * Turns a sequence into an ObservableCollection for bindings, giving an empty collection for null
 * instead of throwing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Infrastructure.Shared.Extensions
{
    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return items == null ? new ObservableCollection<T>() : new ObservableCollection<T>(items);
        }
    }
}
