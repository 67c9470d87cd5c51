/*
 * Formats dates and times as the fixed strings the server expects.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using System;
    using Com.Sage.AllaRix.Reusable.BusinessObjects;
    using Xamarin.Forms;

    public class DateTimeConverter
    {
        #region Public Static Methods

        public static string ConvertDateToProgressDateString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        public static string ConvertTimeToProgressTimeString(TimeSpan? time)
        {
            // A missing time becomes "00:00". Otherwise only hours and minutes are kept, so 7 h 5
            // min gives "07:05" and any whole days in the span are dropped.
            if (time is null)
            {
                return "00:00";
            }
            return time?.ToString(@"hh\:mm");
        }

        #endregion Public Static Methods
    }
}
