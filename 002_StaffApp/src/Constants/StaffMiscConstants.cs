/*
 * Miscellaneous fixed strings: text separators, booking type codes, number format patterns, a data
 * URI prefix, input field type names, name suffixes and short module codes. All values are
 * compile-time constants except openStatus, which is a static field.
 */
namespace StaffApp.Constants
{
    public class StaffMiscConstants
    {
        public const string nextLine = "\n";
        /// <summary>
        /// A newline followed by three spaces and a bullet with one trailing space, so each
        /// appended item starts indented on a new line.
        /// </summary>
        public const string nextLineWithBullet = "\n   • ";
        public const string underscore = "_";
        public const string hash = "#";
        /// <summary>
        /// Verbatim string, so the backslashes are literal; it ends with a separator, so a file
        /// name can follow directly.
        /// </summary>
        public const string fakePath = @"C:\fakepath\";
        public const string success = "success"; // Used by middleware
        public const string hidden = "hidden";

        public const string arriving = "K"; // Kommen -> arriving
        public const string leaving = "G"; // Gehen -> leaving
        public const string activityRecording = "LE"; // Leistungserfassung -> activity recording
        public const string costCentreChange = "KSTW"; // Kostenstellenwechsel

        public const string twoFixedDecimalDigits = "0.00"; // used like double.ToString("0.00")
        /// <summary>
        /// For example 3.7 formatted with 0. gives 4; the decimal point is dropped because no digit
        /// follows it.
        /// </summary>
        public const string someDecimalDigits = "0."; // used like double.ToString("0.")

        /// <summary>
        /// Prefix of a data URI for base64 JPEG data; appending the encoded bytes after the comma
        /// yields a complete URI.
        /// </summary>
        public const string imageDataFormat = "data:image/jpg;base64,";

        public const string travel = "reise";
        public const string travelEnglish = "travel";
        public const string expense = "spesen";
        /// <summary>
        /// Declared static rather than const, so it can be reassigned at run time and is read from
        /// the field on each use instead of being inlined.
        /// </summary>
        public static string openStatus = "S";

        public const string share = "Share";
        public const string forward = "Forward";

        public const string section = "section";
        public const string registrationNumber = "kennz";

        public const string paramPrefix = "dpparam_";
        public const string project = "pzprojekt";

        public const string timeModule = "sagedpw.zeit";
        public const string document = "document";

        public const string timeBalanceId = "zeitsaldo1";
        public const string absenceBalanceId = "abwsaldo1";

        public const string timeBookingDisplayElementList = "MyTimeBooking";

        public const string expenseCategory = "kategorie";
        public const string value = "wert";

        public const string location = "ort";

        public const string kmbook = "kmbuch";

        public const string conversionRate = "kursumr";
        public const string travelSection = "abschnitt";
        public const string country = "country";
        public const string sectionpicker = "sectionpicker";

        public const string summary = "gesamt";
        public const string today = "today";
        public const string expenseType = "expenseType";
        public const string costBearer = "ktr";
        public const string gallery="gallery";
        public const string camera = "camera";
        public const string projectMethodName = "getActiveProjects";
        public const string productMethodName = "getActiveProducts";

        /// <summary>
        /// Names of input field types; yes/no contains a slash.
        /// </summary>
        public const string characterType = "character";
        public const string decimalType = "decimal";
        public const string integerType = "integer";
        public const string dateType = "date";
        public const string timeType = "time";
        /// <summary>
        /// Capitalised Time, distinct from the value of timeType above, which is time.
        /// </summary>
        public const string time = "Time";
        public const string radioType = "radio";
        public const string selectType = "select";
        public const string textAreaType = "textarea";
        public const string checkboxType = "checkbox";
        public const string longCharacterType = "longchar";
        public const string yesnoType = "yes/no";

        /// <summary>
        /// These match the output of bool.ToString, True and False, with capital first letters.
        /// </summary>
        public const string requiredBooleanTrue = "True";
        public const string requiredBooleanFalse = "False";

        public const string showContent = "show";

        /// <summary>
        /// StaffJsonConstants holds many keys ending in these suffixes, such as btngenumb_title and
        /// typ_besch.
        /// </summary>
        public const string endsWithTitle = "_title";
        public const string endsWithDesc = "_besch";

        public const string pdf = "pdf";

        /// <summary>
        /// Same text as StaffJsonConstants.expenseName; expense above is the lowercase spesen.
        /// </summary>
        public const string expenseUppercase = "Spesen";

        /// <summary>
        /// StaffJsonConstants.driveTimeShort, rzlz, is rz followed by lz.
        /// </summary>
        public const string travelTimeShort = "rz";
        public const string driveTimeShort = "lz";
        public const string workTimeShort = "az";
    }
}
