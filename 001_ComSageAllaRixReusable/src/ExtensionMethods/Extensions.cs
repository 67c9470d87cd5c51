/*
 * String helpers for word counting, reversal, repetition, null-or-empty tests and reordering a
 * ten-character date. Each works only on its argument and keeps no state, and Reverse and
 * MultiplyBy return null for null input.
 */
using System;
using System.Text;

namespace Com.Sage.AllaRix.Reusable.ExtensionMethods
{
    public static class Extensions
    {
        public static int WordCount(this string str)
        {
            // Spaces, periods and question marks all separate words and empty pieces are dropped,
            // so "Hi.  You?" counts 2.
            return str.Split(new char[] { ' ', '.', '?' },
                             StringSplitOptions.RemoveEmptyEntries).Length;
        }

        public static string Reverse(this string str)
        {
            if (str == null)
                return null;

            var chArray = new StringBuilder();

            for (int i = str.Length-1; i >=0 ; i--)
            {
                chArray.Append(str[i]);
            }
            return chArray.ToString();
        }

        public static string MultiplyBy(this string str, int iCount)
        {
            if (str == null)
                return null;

            var value = new StringBuilder();
            // A count of zero or less leaves the builder empty; "ab" with 3 gives "ababab".
            for (int i = 0; i < iCount; i++)
            {
                value.Append(str);
            }

            return value.ToString();
        }

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNotNullAndEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }


        public static string JsonDateToDisplayDate(this string str)
        {
            if (str.Length != 10)
                return str;

            // Takes the day from index 8, the month from 5 and the year from 0, so "yyyy-MM-dd"
            // becomes "dd.MM.yyyy"; strings of any other length come back unchanged.
            return str.Substring(8) + "." + str.Substring(5, 2) + "." + str.Substring(0, 4);
        }
    }
}
