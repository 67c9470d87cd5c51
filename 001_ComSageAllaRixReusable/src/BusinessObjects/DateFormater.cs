/*
 * Formats nullable DateTime values as display text: a short day-and-month form, a numeric date, a
 * long form with weekday and year, a time of day, ranges of two dates, and a day count. The
 * helpers build on each other. GetSimpleDateAndTime and GetComplexDate append GetTime, which
 * returns empty when hour and minute are both zero, so the combined forms leave out a midnight
 * time. The date patterns are formatted without an explicit culture, so month and weekday names
 * follow the current thread culture. CultureInfoToDisplay is a separate German culture that
 * callers use for currency amounts.
 */
using System;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.Localization;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    public class DateFormater
    {
        public static string GetSimpleDateWithTimeAddedOnlyWhenNeeded(DateTime? date)
        {
            string result;
            // A null date fails both lifted comparisons and goes to GetSimpleDateAndTime, which
            // returns "". Seconds are ignored: 00:00 gives only the date, while 00:30 or 14:00
            // also gives the time.
            if (date?.Hour == 0 && date?.Minute == 0)
            {
                result = GetSimpleDate(date);
            }
            else
            {
                result = GetSimpleDateAndTime(date);
            }
            return result;
        }

        public static string GetSimpleDateAndTime(DateTime? dateTime)
        {
            string result;
            if (dateTime != null)
            {
                // At midnight GetTime returns "", so the result ends with the separating space.
                result = GetSimpleDate(dateTime) + " " + GetTime(dateTime);
            }
            else
            {
                result = "";
            }
            return result;
        }


        public static string GetNumbersOnlyDate(DateTime? dateTime)
        {
            string result;
            if (dateTime != null)
            {
                // '.' is a literal in custom patterns, so this always gives two-digit day and
                // month and a four-digit year, whatever the culture.
                result = dateTime.Value.ToString("dd.MM.yyyy");
            }
            else
            {
                result = "";
            }
            return result;
        }

        public static String GetSimpleDate(DateTime? dateTime)
        {
            string result;
            if (dateTime != null)
            {
                // The day has no leading zero and the month is the culture's abbreviated name,
                // each followed by a literal dot.
                result = dateTime.Value.ToString("d. MMM.");
            }
            else
            {
                result = "";
            }
            return result;
        }

        public static String GetComplexDate(DateTime? dateTime)
        {
            string result;
            if (dateTime != null)
            {
                // Weekday and month are abbreviated names from the current culture. At midnight
                // the time is empty and a trailing space remains.
                result = dateTime.Value.ToString( "ddd d. MMM. yyyy" ) + " " + GetTime( dateTime );
            }
            else
            {
                result = "";
            }
            return result;
        }

        public static String GetTime(DateTime? dateTime)
        {
            string result;
            // Only hour and minute are checked, so 00:00:45 also counts as midnight and gives "".
            if (dateTime?.Hour == 0 && dateTime?.Minute == 0)
            {
                result = "";
            }
            else
            {
                result = dateTime.Value.ToString("HH:mm");
            }
            return result;
        }

        public static string CombineDateInfos(DateTime? fromDate, DateTime? toDate)
        {
            string result;
            // Two nulls compare equal, so null/null is sent to the other branch and gives " - ".
            if (fromDate != null && fromDate?.Year == toDate?.Year && fromDate?.Month == toDate?.Month && fromDate?.Day == toDate?.Day)
            {
                // The same calendar day is shown once with both times, e.g. 09:00 to 17:30 gives
                // "<date> 09:00 - 17:30".
                result = GetSimpleDateAndTime(fromDate) + " - " + GetTime(toDate);
            }
            else
            {
                result = GetSimpleDate(fromDate) + " - " + GetSimpleDate(toDate);
            }
            return result;
        }

        public static string CombineShortDateInfos(DateTime? fromDate, DateTime? toDate)
        {
            string result;
            // There is no null guard here, so null/null compares equal and returns
            // GetSimpleDate(null), which is "". If only one date is null, the result is " -
            // <date>" or "<date> - ".
            if (fromDate?.Year == toDate?.Year && fromDate?.Month == toDate?.Month && fromDate?.Day == toDate?.Day)
            {
                result = GetSimpleDate(fromDate);
            }
            else
            {
                result = GetSimpleDate(fromDate) + " - " + GetSimpleDate(toDate);
            }
            return result;
        }

        public static string GetDifferanceInDays(DateTime? fromDate, DateTime? toDate)
        {
            string result;
            if (fromDate == null || toDate == null)
            {
                result = "";
            }
            else
            {
				TimeSpan daysBetween = toDate.Value.Subtract(fromDate.Value);
                // Partial days round up: 1.2 days becomes 2 and 0.5 becomes 1.
                double daysDiff = Math.Ceiling(daysBetween.TotalDays);
                // The number and the day word are joined directly, with no separator added here.
                result = daysDiff.ToString() + DayStringSingularPlural(daysDiff);
            }
            return result;
        }

        static string DayStringSingularPlural (double daysDiff)
        {
            string result;
            // Only exactly 1 takes text id 69; 0, 2 and any other count take id 70.
            if (daysDiff == 1)
            {
                result = Language.GetTextById(69, "Tag");
            }
            else
            {
                result = Language.GetTextById(70, "Tage");
            }
            return result;
        }

        /// <summary>
        /// Assigning a new NumberFormatInfo replaces the whole number format, so fields not set
        /// here keep NumberFormatInfo defaults rather than German ones. CurrencyPositivePattern 1
        /// puts the symbol after the number with no space, so "C2" turns 1234.5 into "1.234,50€".
        /// </summary>
        public static System.Globalization.CultureInfo CultureInfoToDisplay { get; } = new System.Globalization.CultureInfo("de")
        {
            NumberFormat = new System.Globalization.NumberFormatInfo
            {
                CurrencyDecimalSeparator = ",",
                CurrencyGroupSeparator = ".",
                CurrencySymbol = "€",

                CurrencyPositivePattern = 1,
            }
        };
    }
}
