/*
 * Turns a date into a display label: exactly midnight today gives the supplied today text, and any
 * other value gives the weekday name with day and month in the given format.
 */
using System;
using System.Globalization;

namespace StaffApp.Core.ViewModels
{
    public static class PlanningGroupedCollectionExtensions
    {
        public static string ToDisplayDate(this DateTime date, string today, DateTimeFormatInfo dateTimeFormat)
        {
            if (date == DateTime.Today)
            {
                return today;
            }

            return date.ToString("dddd dd/MM", dateTimeFormat);
        }
    }
}
