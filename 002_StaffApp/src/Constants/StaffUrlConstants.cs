/*
 * Relative service paths for the backend, grouped by feature. Each value is an area name, one
 * slash and an action, with no leading slash and no query string. The areas are documents,
 * expense, travel, absence, kmbook, time, data and activityRecording, and the downloads for
 * payslips, certificates, time attests and expense files all sit under documents.
 */
namespace StaffApp.Constants
{
    public class StaffUrlConstants
    {
        #region Payslip

        public const string payslip = "documents/payslipByMonthAndYear";

        public const string lastPayslip = "documents/lastPayslipMonthAndYear";

        public const string payslipHistory = "documents/paySlipHistory";

        public const string annualPayslipHistory = "documents/annualPaySlipHistory";

        public const string annualPayslip = "documents/annualPaySlip";

        #endregion

        #region TravelExpense

        /// <summary>
        /// Expense actions begin with a capital letter except forward, checkout, unlock,
        /// deleteAtNORTAFEN and lockStatus; each path is sent exactly as written.
        /// </summary>
        public const string expenseList = "expense/ExpenseList";

        public const string projects = "expense/Projects";

        public const string parameter = "expense/Param";

        public const string dataFromTable = "expense/DataByTableDefinition";

        public const string expenseData = "expense/Data";

        public const string expenses = "expense/Expenses";

        public const string pictures = "expense/Pictures";

        public const string deleteExpense = "expense/DeleteExpense";

        public const string fieldsOfCategory = "expense/FieldsOfCategory";

        public const string subfields = "expense/SubFields";

        /// <summary>
        /// Lives under travel, not expense, although it is in this group.
        /// </summary>
        public const string currencyConversionRate = "travel/CurrencyConversionRate";

        public const string accountingFields = "expense/FieldsOfAccounting";

        public const string forwardExpense = "expense/forward";

        public const string expense = "expense/Expense";
        public const string expenseDetail = "expense/ExpenseDetail";
        /// <summary>
        /// Served from documents, like the other file downloads.
        /// </summary>
        public const string expenseFile = "documents/expenseFile";

        public const string checkout = "expense/checkout";

        public const string travelUnlock = "travel/unlock";

        public const string expenseUnlock = "expense/unlock";

        public const string deleteRefundAtNORTAFEN = "expense/deleteAtNORTAFEN";

        public const string lockStatus = "expense/lockStatus";


        public const string travelList = "travel/TravelList";

        public const string fieldsOfKMBook = "travel/FieldsOfKMBook";

        public const string travels = "travel/Travels";

        public const string deleteTravel = "travel/DeleteTravel";

        public const string fieldsOfTripTimes = "travel/FieldsOfTripTimes";

        public const string fieldsOfTripHistory = "travel/FieldsOfTripHistory";

        public const string fieldsOfRetrenchments = "travel/FieldsOfRetrenchment";

        public const string forwardTravel = "travel/forward";

        /// <summary>
        /// travel/Travel and travel/Travels, like expense/Expense and expense/Expenses, are
        /// separate paths that differ by one letter.
        /// </summary>
        public const string travel = "travel/Travel";

        #endregion

        #region Certificate

        public const string certificateArchive = "documents/a1CertificateArchive";
        /// <summary>
        /// Same text as the Url default in CertificateProvider; the two are separate literals.
        /// </summary>
        public const string certificate = "documents/a1Certificate";

        #endregion

        #region JobList

        public const string jobList = "documents/jobList";

        #endregion

        #region Absence

        public const string absenceTypeList = "absence/types";

        public const string substitutionList = "absence/substitutions";

        public const string createAbsence = "absence/create";

        public const string absences = "absence/Absences";

        public const string checkVacation = "absence/checkVacationRequest";

        #endregion

        #region Kmbook

        public const string km = "kmbook/Km";

        public const string licencePlates = "kmbook/Licenceplates";

        #endregion

        #region Timebooking

        /// <summary>
        /// Time booking paths mix casing: reasonsArrive, reasonsLeave, lastBooking and create begin
        /// lowercase, while most others begin with a capital.
        /// </summary>
        public const string timeData = "time/Data";

        public const string referenceData = "time/ReferenceData";

        public const string reasonsArrive = "time/reasonsArrive";

        // leaving reasons
        public const string reasonsLeave = "time/reasonsLeave";

        // check if user left
        public const string lastBooking = "time/lastBooking";

        public const string createTimebooking = "time/create";

        public const string timeFields = "time/MyTimeFields";

        public const string timeBookingPair = "time/TimeBookingPair";

        public const string timeInfoOfMonth = "time/MyTimesInfoOfMonth";

        public const string timeInfoOfDay = "time/MyTimesOfDay";

        public const string deleteTimeBookingPair = "time/DeleteTimeBookingPair";

        public const string timeAttestArchive = "time/TimeAttestArchive";

        /// <summary>
        /// A document download, so it sits under documents even though it is in the time booking
        /// group.
        /// </summary>
        public const string timeAttestFile = "documents/TimeAttestFile";

        #endregion

        #region SickNote Backend Functions

        public const string createSickNote = "data/createSickNote";

        public const string balances = "data/balances";

        #endregion

        #region Activity Recording

        public const string activityRecordingFields = "activityRecording/fieldlistofTimeActivityRecording";
        public const string activityRecordingTerminalBooking = "activityRecording/terminalBooking";

        /// <summary>
        /// The action name lastBooking also appears under time, as time/lastBooking; the area
        /// decides which one is called.
        /// </summary>
        public const string activityRecordingLastBooking = "activityRecording/lastBooking";

        #endregion Activity Recording

        /// <summary>
        /// Declared outside any region, like the three paths that follow.
        /// </summary>
        public const string timeAttestPeriodInformation = "time/TimeAttestPeriodInformation";

        public const string timeAttestRequestDocument = "documents/TimeAttestRequestFile";

        public const string forwardTimeAttestForMonth = "time/ForwardTimeAttestForMonth";

        public const string additionalInfo = "data/additionalInfo";
    }
}
