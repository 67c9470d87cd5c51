/*
 * Names of the image files the app shows, one constant each. Every value is a bare .png file name
 * with no folder part. Several icons exist as pairs whose names differ only by a size or colour
 * suffix, such as travelSmall and travelSmallGrey, moneybag and moneybagGrey, or certificateA1 and
 * certificateA1Grey.
 */
namespace StaffApp.Constants
{
    public class StaffImageConstants
    {
        /// <summary>
        /// Large and small variants share a base name: abschnitt_large and abschnitt_small here,
        /// and lzrz_large and lzrz_small for drivetime.
        /// </summary>
        public const string section = @"abschnitt_large.png";
        public const string sectionSmall = @"abschnitt_small.png";
        public const string meal = @"meal.png";
        public const string mealSmall = @"meal_small.png";
        public const string travelSmall = @"travel_receipt_small.png";
        public const string travelSmallGrey = @"travel_receipt_small_grey.png";
        public const string expenseSmall = @"expense_receipt_small.png";
        public const string expenseGrey = @"spesegrey.png";
        public const string moneybag = @"moneybag_colored.png";
        public const string moneybagGrey = @"moneybag_grey.png";
        public const string annualMoneybagGrey = @"annual_moneybag_grey.png";
        public const string annualMoneybag = @"annual_moneybag_colored.png";
        public const string share = @"share_white.png";
        public const string absenceSmall = @"absence_small.png";
        public const string sicknote = @"sick_small.png";
        /// <summary>
        /// The check box images come in four variants: inactive unchecked, inactive checked, and
        /// the two retrenchment forms below.
        /// </summary>
        public const string uncheckDisabled = @"unchecked_inactive.png";
        public const string checkDisabled = @"checked_inactive.png";
        /// <summary>
        /// Unlike most entries, these two names use capital letters, so the image files must keep
        /// exactly the same case.
        /// </summary>
        public const string uncheckRetrenchment = @"uncheckedShortening2px.png";
        public const string checkRetrenchment = @"CheckedShortening.png";
        public const string drivetime = @"lzrz_large.png";
        public const string drivetimeSmall = @"lzrz_small.png";
        public const string kmBook = @"kilometerbuch.png";
        public const string forward = @"send_white.png";
        public const string edit = @"edit_white.png";
        public const string delete = @"delete_white.png";
        /// <summary>
        /// Five distinct file names, empty.png through empty5.png; each constant names its own file
        /// rather than sharing one.
        /// </summary>
        public const string emptyPicture1 = @"empty.png";
        public const string emptyPicture2 = @"empty2.png";
        public const string emptyPicture3 = @"empty3.png";
        public const string emptyPicture4 = @"empty4.png";
        public const string emptyPicture5 = @"empty5.png";
        public const string accounting = @"kontierung.png";

        // Time for business icons
        public const string errorForBooking = @"mytimes_error.png";
        /// <summary>
        /// Together with errorForBooking above, every booking status icon shares the mytimes_
        /// prefix; specialForBooking maps to mytimes_event.png.
        /// </summary>
        public const string hintForBooking = @"mytimes_hint.png";
        public const string infoForBooking = @"mytimes_info.png";
        public const string approvalForBooking = @"mytimes_approval.png";
        public const string specialForBooking = @"mytimes_event.png";
        public const string clockForTimes = @"mytimes_clock.png";

        /// <summary>
        /// Capitalised like the retrenchment check box images.
        /// </summary>
        public const string startActivityRecording = @"Start.png";
        public const string stopActivityRecording = @"Stop.png";

        // Colored balance badge icons
        public const string balanceDarkBlue = @"balancedarkblue.png";
        /// <summary>
        /// Together with balanceDarkBlue above, these are eight colour variants of one badge, each
        /// named balance plus a colour in lowercase.
        /// </summary>
        public const string balanceMagenta = @"balancemagenta.png";
        public const string balanceGrey = @"balancegrey.png";
        public const string balancePlum = @"balanceplum.png";
        public const string balanceCarrot = @"balancecarrot.png";
        public const string balanceLightBlue = @"balancelightblue.png";
        public const string balanceBlue = @"balanceblue.png";
        public const string balanceGreen = @"balancegreen.png";

        /// <summary>
        /// Plain strings without the @ prefix; they contain no backslashes, so the result is the
        /// same.
        /// </summary>
        public const string locked = "lock.png";
        public const string timeAttest = "time.png";

        public const string certificateA1 = "certificatea1.png";
        public const string certificateA1Grey = "certificatea1_grey.png";

        public const string employeeRecruit = "employee_recruit.png";
    }
}
