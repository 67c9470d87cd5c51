/*
 * A selectable option with a value, an optional display label and optional filter pairs. Entries
 * sort by Value and count as equal when both label and value match.
 */
using System;
using System.Collections.Generic;

namespace StaffApp.UIElements
{
    public class PickListEntry : IComparable
    {
        public string Value { get; set; }
        public string Label { get; set; }
        public Dictionary<string, string> FilterValues { get; set; } = null;


        /// <summary>
        /// An entry without filter pairs never matches, while one with an empty set matches any
        /// filter, even null. With pairs {a:1}, the filter {a:1, b:2} matches and {a:2} does not.
        /// </summary>
        public bool IsMatching(Dictionary<string, string> filter)
        {
            if (FilterValues == null)
            {
                return false;
            }

            foreach (var filterValue in FilterValues) //check if all of this filter's assigned values are in the given filter (otherwise the element won't be visible)
            {
                if (!(filter?.ContainsKey(filterValue.Key) ?? false) || filterValue.Value != filter?[filterValue.Key])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Falls back to Value when no label is set.
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(Label) ? Value : Label;

        public int CompareTo(object obj)
        {
            if (obj is PickListEntry o && o != null)
            {
                return Value.CompareTo(o.Value);
            }
            // Anything that is not a PickListEntry sorts before this entry.
            return 1;
        }

        public override bool Equals(object obj)
        {
            if (obj is PickListEntry o && o != null)
            {
                return o.Label == Label && o.Value == Value;
            }
            return false;
        }

        public override int GetHashCode() => (Label?.GetHashCode() ?? 0) * (Value?.GetHashCode() ?? 0);
    }
}
