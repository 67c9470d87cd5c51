namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    /// <summary>
    /// Format strings shared for parsing and display. The nortafen formats put the day first, while the
    /// progress formats put the year first.
    /// </summary>
    public class ConversionConstants
    {
        public const string standardDateFormat = "dd.MM.yyyy";

        public const string simpleDate = "d. MMM.";

        public const string complexDate = "ddd d. MMM. yyyy";

        public const string standardTimeFormat = "HH:mm";

        public const string currencyFormat = "C2";

        public const string nortafenDateTimeWithSeconds = "dd-MM-yyyy HH:mm:ss";

        public const string nortafenDateTime = "dd-MM-yyyy HH:mm";

        public const string nortafenDate = "dd-MM-yyyy";

        public const string progressDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// A TimeSpan custom format: the colon is escaped and hh means hours of the span.
        /// </summary>
        public const string progressTimeFormat = @"hh\:mm";

        public const string byteConvertFormat = "x";

        public const string standardEncoding = "iso-8859-1";

        public const string standardShortCulture = "de";

        /// <summary>
        /// The default culture for formatting, paired with the dd.MM.yyyy date format.
        /// </summary>
        public const string standardCulture = "de-DE";
    }
}
