/*
 * Culture names and .NET format strings used to turn dates, times and numbers into text.
 */
namespace StaffApp.Constants
{
    public class StaffConversionConstants
    {
        #region Culture

        public const string standardCulture = "de-DE";
        public const string englishCulture = "en-US";

        #endregion

        #region Conversions

        public const string dateFormatWithShortDayName = "ddd, dd.MM.yyyy";
        public const string standardDoubleFormat = "N2"; // number with 2 numbers after
        /// <summary>
        /// No group separator: 1234.567 formats as 1234.57, and 5 as 5.00.
        /// </summary>
        public const string standardCurrencyDisplayFormat = "###########0.00";
        /// <summary>
        /// Up to sixteen decimals with trailing zeros dropped: 1.50 formats as 1.5.
        /// </summary>
        public const string standardConversionRateDisplayFormat = "###########0.################";
        public const string standardKmDisplayFormat = "##########0";
        public const string standardTimeFormatWithSeconds = "HH:mm:ss";
        /// <summary>
        /// For a TimeSpan, h is only the hours component, so a span of 25 hours prints as 1:00.
        /// </summary>
        public const string timebookingOutputTimeFormat = @"h\:mm"; // output format for time spans of time bookings
        public const string emptyTimeFormat = @"'--:--'";
        public const string numbers = "0123456789";

        #endregion
    }
}
