/*
 * Compares lists of display fields by name and value. Matches needs both sides to hold the same
 * name/value pairs, while MatchesBiggestSubSet only needs the names that both sides share to
 * agree. The list-of-lists overloads pair rows by index and defer to the single-list overloads.
 * Every overload settles null and empty input first through IsExactlyOneNotNullOrEmpty.
 */
using StaffApp.Models;
using StaffApp.TimeBooking.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StaffApp.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Rows are compared by position, so equal rows in a different order give false.
        /// </summary>
        public static bool Matches(this List<List<DisplayfieldModel>> firstList, List<List<DisplayfieldModel>> secondList)
        {
            if (IsExactlyOneNotNullOrEmpty(firstList, secondList)) return false;
            else if (firstList == null || firstList.Count == 0) return true; //Other list is also empty because cant be null according to IsExactlyOneNotNullOrEmpty
            else if (firstList.Count != secondList.Count) return false;

            for (int i = 0; i < firstList.Count; i++)
            {
                if (!Matches(firstList[i], secondList[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Order-insensitive, and entries with a null name or value are ignored. Example: [a=1,
        /// b=2] against [b=2, a=1] gives true; against [a=1], b is left unmatched and the result is
        /// false.
        /// </summary>
        public static bool Matches(this List<DisplayfieldModel> firstList, List<DisplayfieldModel> secondList)
        {
            if (IsExactlyOneNotNullOrEmpty(firstList, secondList)) return false;
            else if (firstList == null || firstList.Count == 0) return true; //Other list is also empty because cant be null according to IsExactlyOneNotNullOrEmpty

            Dictionary<string, string> firstDict = new Dictionary<string, string>();

            foreach (var item in firstList)
            {
                // For a repeated name only the first value counts.
                if (item.Name != null && item.Value != null && !firstDict.ContainsKey(item.Name))
                    firstDict.Add(item.Name, item.Value);
            }

            foreach (var item in secondList)
            {
                if (item.Name != null && item.Value != null)
                {
                    if (firstDict.ContainsKey(item.Name))
                    {
                        // A match is consumed, so a repeat of that name in the second list fails
                        // at the else branch; a different value stays in the dictionary and fails
                        // the final count.
                        if (firstDict[item.Name] == item.Value) firstDict.Remove(item.Name);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return firstDict.Count == 0;
        }

        public static bool MatchesBiggestSubSet(this List<List<DisplayfieldModel>> firstList, List<List<DisplayfieldModel>> secondList)
        {
            if (IsExactlyOneNotNullOrEmpty(firstList, secondList)) return false;
            else if (firstList == null || firstList.Count == 0) return true; //Other list is also empty because cant be null according to IsExactlyOneNotNullOrEmpty
            else if (firstList.Count != secondList.Count) return false;

            for (int i = 0; i < firstList.Count; i++)
            {
                if (!MatchesBiggestSubSet(firstList[i], secondList[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Null and empty values count as equal, and names found in only one list are ignored.
        /// Example: [a=1, b=""] against [a=1, b=null, c=5] gives true; against [a=2] gives false.
        /// </summary>
        public static bool MatchesBiggestSubSet(this List<DisplayfieldModel> firstList, List<DisplayfieldModel> secondList)
        {
            if (IsExactlyOneNotNullOrEmpty(firstList, secondList)) return false;
            else if (firstList == null || firstList.Count == 0) return true; //Other list is also empty because cant be null according to IsExactlyOneNotNullOrEmpty

            Dictionary<string, string> firstDict = new Dictionary<string, string>();

            foreach (var item in firstList)
            {
                // Unlike Matches, null values are kept so that they can be compared below.
                if (item.Name != null && !firstDict.ContainsKey(item.Name))
                    firstDict.Add(item.Name, item.Value);
            }

            foreach (var item in secondList)
            {
                if (item.Name != null && firstDict.ContainsKey(item.Name))
                {
                    if (string.IsNullOrEmpty(item.Value))
                    {
                        if (!string.IsNullOrEmpty(firstDict[item.Name]))
                            return false;
                    }
                    else
                    {
                        if (item.Value != firstDict[item.Name])
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This is not an emptiness check on one list: it is true only when the two sides differ in
        /// being null or empty.
        /// </summary>
        private static bool IsExactlyOneNotNullOrEmpty<T>(List<T> firstList, List<T> secondList)
        {
            return (firstList == null || firstList.Count == 0) != (secondList == null || secondList.Count == 0);
        }
    }
}
