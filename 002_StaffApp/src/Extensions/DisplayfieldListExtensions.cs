using System.Collections.Generic;
using StaffApp.DataObjects;
using StaffApp.Models;

namespace StaffApp
{
    /// <summary>
    /// Lookups and additions on lists of display fields.
    /// </summary>
    public static class DisplayfieldListExtensions
    {
        /// <summary>
        /// The first field of the list with the given name, or null.
        /// </summary>
        public static DisplayfieldModel FindModel(this List<DisplayfieldModel> list, string fieldName) => Refund.FindModel(list, fieldName);

        /// <summary>
        /// Adds the item unless it is null.
        /// </summary>
        public static void AddIfNotNull<T>(this List<T> list, T item)
        {
            if (item != null)
            {
                list.Add(item);
            }
        }
    }
}
