using System;

namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    /// <summary>
    /// Holds all availble JSON keys and T3 element values.
    /// The values used as keys to access json objects are most of the time the same as the component id in T3.
    /// For example:
    /// <code>
    /// JsonConstants.absenceAmountLeftToday = "tage"
    /// </code>
    /// can be used to access json.
    /// <code>
    /// {
    ///     "tage: value" 
    /// }
    /// </code>
    /// .
    /// </summary>
    public class JsonConstants
    {
        /// <summary>
        /// Absence application Type (Abwesenheitsantrag).
        /// </summary>
        public const string absenceType = "ABWAntrag";

        /// <summary>
        /// Outlier application Type (Zeitausreisser).
        /// </summary>
        public const string approvalType = "Ausreisser";

        /// <summary>
        /// Travel application Type (Reiseerfassung).
        /// </summary>
        public const string travelType = "Reisebel";

        /// <summary>
        /// Travel proposal application Type (Reisevorschlag).
        /// </summary>
        public const string travelProposalType = "Reisebel_a";

        /// <summary>
        /// Time correction application Type (Zeitkorrektur).
        /// </summary>
        public const string timeCorrectionType = "ZKA1";

        /// <summary>
        /// Time attestation application Type (Zeitnachweis).
        /// </summary>
        public const string timeItem = "ZNGEN";

        /// <summary>
        /// Expense document Type (Spesenbeleg).
        /// </summary>
        public const string expenseDetail = "spesendetail";

        /// <summary>
        /// Time attestation detail in T3 (Zeitnachweis).
        /// </summary>
        public const string timeDetail = "zeitnachweisdetail";

        /// <summary>
        /// Document type of an travel document.
        /// </summary>
        public const string documentType = "dokart";

        /// <summary>
        /// Contains helptext for Infosteps.
        /// </summary>
        public const string text = "text";

        /// <summary>
        /// Notice of an component or page.
        /// </summary>
        public const string note = "bemerkung";

        /// <summary>
        /// Value of an amount element.
        /// </summary>
        public const string amount = "betrag";

        /// <summary>
        /// The currency of an amount element.
        /// </summary>
        public const string currency = "waehrung";

        /// <summary>
        /// Unique identifer of every document in Abweiser and Abweiser.
        /// </summary>
        public const string documentNr = "doknr";

        /// <summary>
        /// Element on ToDoItem page.
        /// Is used to access json for todoitem-lists and as reference for navigation.
        /// </summary>
        public const string todoItemType = "fart";

        /// <summary>
        /// Surname of a person.
        /// </summary>
        public const string surname = "nachname";

        /// <summary>
        /// First name of a person.
        /// </summary>
        public const string firstname = "vorname";

        /// <summary>
        /// Appl. row id of an item in MandantenMitArchiv.
        /// </summary>
        public const string itemRowID = "apuebgenrowid";

        /// <summary>
        /// Creation date of an item in Abweiser.
        /// </summary>
        public const string creationDate = "eindat";

        /// <summary>
        /// Creation tme of an item in Abweiser.
        /// </summary>
        public const string creationTime = "einzeit";

        /// <summary>
        /// Begin date of an travel.
        /// </summary>
        public const string beginDate = "datumvon";

        /// <summary>
        /// Begin time of an travel.
        /// </summary>
        public const string beginTime = "uhrzeitvon";

        /// <summary>
        /// End date of an travel.
        /// </summary>
        public const string endDate = "datumbis";

        /// <summary>
        /// End Time of an travel.
        /// </summary>
        public const string endTime = "uhrzeitbis";

        /// <summary>
        /// Deadline of an todoitem.
        /// </summary>
        public const string deadline = "fdatum";

        /// <summary>
        /// Purpose of an travel (Reason for travel).
        /// </summary>
        public const string purpose = "zweck";

        /// <summary>
        /// Destination of an travel.
        /// </summary>
        public const string destination = "ziel";

        /// <summary>
        /// Key for the cost center description text that accompanies a cost center.
        /// </summary>
        public const string costCenterDescription = "kst_besch";

        /// <summary>
        /// Key for the period an item refers to.
        /// </summary>
        public const string period = "periode";

        /// <summary>
        /// Key for the cost value of an item.
        /// </summary>
        public const string cost = "kosten";

        /// <summary>
        /// Key for the descriptive label of an absence kind.
        /// </summary>
        public const string absenceLabel = "abw_besch";

        /// <summary>
        /// Key for the approval state of an item.
        /// </summary>
        public const string approvalState = "statusgen";

        /// <summary>
        /// Key for a number of days; it is the same "tage" value used as the example in the class
        /// summary.
        /// </summary>
        public const string days = "tage";

        /// <summary>
        /// Key for a number of hours.
        /// </summary>
        public const string hours = "stunden";

        /// <summary>
        /// Key for the absence request detail element.
        /// </summary>
        public const string absenceDetail = "abwantragdetail";

        /// <summary>
        /// Lower case key for a title; titleInternal holds the capitalised "Title" and the two must
        /// not be swapped.
        /// </summary>
        public const string title = "title";

        /// <summary>
        /// Key for a subtitle.
        /// </summary>
        public const string subtitle = "subtitle";

        /// <summary>
        /// Key for the kind of an item.
        /// </summary>
        public const string kind = "art";
        
        /// <summary>
        /// Key for the user, spelled in German; user holds the English "user" container name.
        /// </summary>
        public const string userGerman = "benutzer";

        /// <summary>
        /// Key for a date value.
        /// </summary>
        public const string date = "datum";

        /// <summary>
        /// Key for a time value.
        /// </summary>
        public const string time = "uhrzeit";

        /// <summary>
        /// Key for a sub line of a list entry.
        /// </summary>
        public const string subline = "subzeile";
        
        /// <summary>
        /// Key for the info list of a detail page.
        /// </summary>
        public const string detailInfolist = "Detail_Infolist";
        
        /// <summary>
        /// Keys for the numbered lines of a list entry; the casing must match the backend exactly.
        /// </summary>
        public const string lineOne = "Zeile1";

        /// <summary>
        /// Second numbered line of a list entry.
        /// </summary>
        public const string lineTwo = "Zeile2";

        /// <summary>
        /// Third numbered line of a list entry.
        /// </summary>
        public const string lineThree = "Zeile3";
        
        /// <summary>
        /// Label of the fourth line; lines four and five are split into label and value, while
        /// lines one to three are not.
        /// </summary>
        public const string lineFourLabel = "Zeile4_Label";

        /// <summary>
        /// Label of the fifth line.
        /// </summary>
        public const string lineFiveLabel = "Zeile5_Label";

        /// <summary>
        /// Value of the fourth line, paired with lineFourLabel.
        /// </summary>
        public const string lineFourValue = "Zeile4_Value";

        /// <summary>
        /// Value of the fifth line, paired with lineFiveLabel.
        /// </summary>
        public const string lineFiveValue = "Zeile5_Value";
        
        /// <summary>
        /// Key for the detail elements of a detail page.
        /// </summary>
        public const string detailElements = "Detail_DetailElements";

        /// <summary>
        /// The json key for an element's type
        /// </summary>
        public const string typeInternal = "Type";

        /// <summary>
        /// The json key for an element's title
        /// </summary>
        public const string titleInternal = "Title";

        /// <summary>
        /// The json key for an element's icon
        /// </summary>
        public const string icon = "Icon";


        /// <summary>
        /// Indicates if note in absence request or approval is required
        /// </summary>
        public const string additionalInfoNeeded = "zusatzpflicht";

        /// <summary>
        /// Indicates if commentary in approval application is required when approval state is positive
        /// </summary>
        public const string commentaryNeededForApproval = "komm_pflicht_gen";

        /// <summary>
        /// Indicates if commentary in approval application is required when approval state is negative
        /// </summary>
        public const string commentaryNeededForRefuse = "komm_pflicht_abl";

        /// <summary>
        /// The json key for the set up complete indiciator.
        /// Is used to determine if the application should show the out of service page or if the user can access the app.
        /// </summary>
        public const string setUpCompleteIndicator = "SetUpComplete";

        /// <summary>
        /// The key for getiing the version of the middleware
        /// </summary>
        public const string middlewareVersion = "Middleware-Version";

        /// <summary>
        /// The key for getting the version of the progress extensions
        /// </summary>
        public const string progressVersion = "Progress-Version";

        /// <summary>
        /// The key for getting the version of the NORTAFEN part
        /// </summary>
        public const string nortafenVersion = "NORTAFEN-Version";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains information about the logged in user.
        /// </summary>
        public const string user = "user";

        /// <summary>
        /// Error json identifier that comes from client requests
        /// </summary>
        public const string error = "error";

        /// <summary>
        /// Error json identifier that comes from frontend responses
        /// </summary>
        public const string errorUnderscore = "_error_";

        /// <summary>
        /// The json key containing the requesterror code
        /// </summary>
        public const string requestError = "xhrerror";

        /// <summary>
        /// Key for job error code that comes from frontend responses
        /// </summary>
        public const string errorCode = "_error_code_";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains information about backend labels.
        /// </summary>
        public const string labels = "labels";

        /// <summary>
        /// Json container name for holding single label id.
        /// </summary>
        public const string labelId = "labelId";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains inforamtion about wich language to use when receiving backend labels.
        /// </summary>
        public const string language = "language";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains the middleware calls return status.
        /// </summary>
        public const string status = "status";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains a middleware call message.
        /// </summary>
        public const string message = "message";

        /// <summary>
        /// Json container name in incoming json from Migdleware.
        /// Contains the login sessionId.
        /// </summary>
        public const string session = "session";

        /// <summary>
        /// Json container name in incomint json from middleware login call.
        /// Contains the sessionId.
        /// </summary>
        public const string sessionId = "sessionid";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains a time based token.
        /// </summary>
        public const string token = "token";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains the new password.
        /// </summary>
        public const string passwordNew = "passwordNew";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains the repeated new password.
        /// </summary>
        public const string passwordNewRepeat = "passwordNewRepeat";

        /// <summary>
        /// Json container name in incoming json from middleware.
        /// Contains the old password.
        /// </summary>
        public const string passwordOld = "passwordOld";

        /// <summary>
        /// Json identifier for the message type in messge elements.
        /// </summary>
        public const string type = "type";

        /// <summary>
        /// Json identifier for indicating a validation error.
        /// </summary>
        public const string messagesIdentifier = "messages";

        /// <summary>
        /// Json identifier for indicating a message error.
        /// </summary>
        public const string messageIdentifier = "msg";

        /// <summary>
        /// Json identifier for the elements depending on the messages error.
        /// </summary>
        public const string fields = "fields";

        /// <summary>
        /// Key for the user's email.
        /// </summary>
        public const string email = "email";

        /// <summary>
        /// Key for the user's role.
        ///
        /// roleId and roleDescription are directly forwarded as received.
        /// Possible roles: Employee and Manager.
        /// </summary>
        public const string role = "role";

        /// <summary>
        /// Key for the user's name.
        /// </summary>
        public const string username = "userFullname";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's access mobile travel element.
        /// </summary>
        public const string travelRight = "mobilereise";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's access mobile time element.
        /// </summary>
        public const string timeRight = "mobilezeit";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's access mobile illness element.
        /// </summary>
        public const string illnessRight = "mobilekrank";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's access mobile absence element.
        /// </summary>
        public const string absenceRight = "mobileabw";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's access mobile pay element.
        /// </summary>
        public const string payRight = "mobilelohn";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's create travel element.
        /// </summary>
        public const string createTravelRight = "reise_erfassung";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's create expense element.
        /// </summary>
        public const string createExpenseRight = "spesen_erfassung";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's create application element.
        /// </summary>
        public const string createApplicationRight = "antrag_erfassung";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's show travel element.
        /// </summary>
        public const string showTravelRight = "reise_anzeigen";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's show expense element.
        /// </summary>
        public const string showExpenseRight = "spesen_anzeigen";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's show application element.
        /// </summary>
        public const string showApplicationRight = "antrag_anzeigen";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's shjow time tracking element.
        /// </summary>
        public const string myTimesRight = "meinezeiten";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to allow sending activities.
        /// </summary>
        public const string activityRecordingRight = "leistungserfassung";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's forward travel to NORTAFEN setting
        /// </summary>
        public const string forwardTravelToNORTAFEN = "reise_weiterleiten";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's forward expense to NORTAFEN setting
        /// </summary>
        public const string forwardExpenseToNORTAFEN = "spesen_weiterleiten";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's delete travel at NORTAFEN setting
        /// Used to delete travels that were sent by email to nortafen
        /// </summary>
        public const string deleteTravelAtNORTAFEN = "reise_loeschen";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's delete expense at NORTAFEN setting
        /// Used to delete expenses that were sent by e-mail to nortafen
        /// </summary>
        public const string deleteExpenseAtNORTAFEN = "spesen_loeschen";
        
        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's show time balance element.
        /// </summary>
        public const string showBalanceTime = "SaldoZeit";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's show absence balance element.
        /// </summary>
        public const string showBalanceAbsence = "SaldoAbw";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's if times should be shown at absence request.
        /// </summary>
        public const string showTimesAtAbsenceRequest = "showTimes";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's if substitution should be shown at absence request.
        /// </summary>
        public const string showSubstitutionAtAbsenceRequest = "showSubstitution";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's show password change element.
        /// </summary>
        public const string showChangePassword = "ShowChangePassword";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's whistleblowing element.
        /// </summary>
        public const string showWhistleBlowing = "whistleblowing";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's if bio check is needed.
        /// </summary>
        public const string biometryCheck = "biometrie";

        /// <summary>
        /// Key and role in nortafen DB, given rights as list of roles to fill user's get balance element.
        /// </summary>
        public const string hasBalances = "meinesalden";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the whistleblowing link
        /// </summary>
        public const string whistleBlowingUrl = "wburl";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the user's join date
        /// </summary>
        public const string joinDate = "efirma";

        /// <summary>
        /// Keys for the user's job description and user group; their values are stored under
        /// savedJobDescription and savedUserGroup.
        /// </summary>
        public const string jobDescription = "beruf_besch";
        /// <summary>
        /// The user group is stored under savedUserGroup.
        /// </summary>
        public const string userGroup = "bengrp";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the systen language
        /// </summary>
        public const string systemLanguage = "syslanguage";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the max image size
        /// </summary>
        public const string maxImageSize = "maximagesize";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the image type
        /// </summary>
        public const string imageType = "imagetype";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the visibility of trip times
        /// </summary>
        public const string tripTimesStatus = "TripTimes";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the visibility of expenses
        /// </summary>
        public const string expensesStatus = "Expenses";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the visibility of km book
        /// </summary>
        public const string kmBookStatus = "KMBook";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the visibility of accountings
        /// </summary>
        public const string accountingStatus = "Accounting";

        /// <summary>
        /// Key and role in the nortafen DB, to fill the visibility of retrenchment functionalities
        /// </summary>
        public const string retrenchmentStatus = "Retrenchment";

        /// <summary>
        /// Key for a special token for SAGE intern usage.
        /// </summary>
        public const string nonce = "nounce";

        /// <summary>
        /// Key for a special random string used for I/O operations like encryption.
        /// </summary>
        public const string salt = "salt";

        /// <summary>
        /// Key for index of symmetric key used in I/O operations.
        /// </summary>
        public const string index = "index";

        /// <summary>
        /// Key for old symmetric key
        /// </summary>
        public const string oldToken = "oldToken";

        /// <summary>
        /// Key for new symmetric key
        /// </summary>
        public const string newToken = "newToken";

        /// <summary>
        /// Key for setting the login type.
        /// </summary>
        public const string loginType = "loginType";

        /// <summary>
        /// Key for setting the saml as active.
        /// </summary>
        public const string samlActive = "SAML_active";

        /// <summary>
        /// Key for getting saml environment
        /// </summary>
        public const string samlEnvironment = "SAML_environment";

        /// <summary>
        /// Key for the login session id provided by SAML gateway.
        /// </summary>
        public const string sessionFromSAML = "dpwrs";

        /// <summary>
        /// Json identifier for passwordforgotten. 
        /// </summary>
        public const string passwordForgotten = "pwvergessen";

        /// <summary>
        /// The key for the firebaseId that the backend expects from us.
        /// The difference is this key starts with a small 'f', while the 'FirebaseId' key in the 'saveJson' object
        /// starts with a capital 'F'.
        /// </summary>
        public const string firebaseId = "firebaseid";

        /// <summary>
        /// The key for the request endpoint that the backend expects from us.
        /// </summary>
        public const string endpoint = "endpoint";

        /// <summary>
        /// The key for a sql query parameter of the middleware called NORTAFENUser.
        /// </summary>
        public const string nortafenUser = "NORTAFENUser";

        /// <summary>
        /// The key for a sql query parameter of the middleware called DPWpass.
        /// </summary>
        public const string nortafenPass = "DPWpass";

        /// <summary>
        /// The key for a sql query parameter of the middleware called DPWtype.
        /// </summary>
        public const string nortafenType = "DPWtype";

        /// <summary>
        /// The key that the backend expects as response for a successful login.
        /// The difference is this key starts with a capital 'F', while the 'firebaseid' key for the request
        /// starts with a small 'f'.
        /// </summary>
        public const string firebaseIdCamelCase = "FirebaseId";

        /// <summary>
        /// The key for the data element in response messages of the backend.
        /// </summary>
        public const string data = "data";

        /// <summary>
        /// The key for the items element in response messages of the backend.
        /// Used to extract the payload out of it.
        /// </summary>
        public const string items = "items";

        /// <summary>
        /// The key for the row id of an object (document).
        /// </summary>
        public const string rowid = "rowid";

        /// <summary>
        /// The key for the mobil travel A1 settings.
        /// </summary>
        public const string showCertificatesArchive = "mobilereiseA1";

        /// <summary>
        /// The key for the mobil Recruit Employees settings.
        /// </summary>
        public const string employeesRecruitEmployees = "mobilebewerberMa";

        /// <summary>
        /// Key for kununu configuration
        /// </summary>
        public const string showRateCompany = "kununu";

        /// <summary>
        /// Key for kununu configuration
        /// </summary>
        public const string rateCompanyUrl = "kununu_url";

        /// <summary>
        /// Used as key to the JObject of successful call login result.
        /// </summary>
        public const string saveJson = "saveJson";

        /// <summary>
        /// Key that is used to save firebase token if obtained at startup or login.
        /// </summary>
        public const string savedFirebaseToken = "FirebaseToken";

        /// <summary>
        /// Key that is used to save middleware URI.
        /// </summary>
        public const string savedMiddleWareURL = "MiddleWareURL";

        /// <summary>
        /// Key that is used to save user's role.
        /// </summary>
        public const string savedRole = "Role";

        /// <summary>
        /// Key that is used to save user's email address.
        /// </summary>
        public const string savedUserEmail = "UserEMail";

        /// <summary>
        /// Key that is used to save user's name.
        /// </summary>
        public const string savedUserName = "UserName";

        /// <summary>
        /// Key that is used to save user's session id.
        /// </summary>
        public const string savedUserSession = "UserSession";

        /// <summary>
        /// Key that is used to save application language.
        /// </summary>
        public const string savedUserLanguage = "UserLanguage";

        /// <summary>
        /// For classical non-saml sign in the nortafen backend sends us labels on which we do not rely in the APP.
        /// But down below we get from the middleware some specfic labels and only one of them is language dependent.
        /// This key contains the information which language that specific label has.
        /// </summary>
        public const string savedSysLanguage = "SysLanguage";

        /// <summary>
        /// Key that is used to save user group.
        /// </summary>
        public const string savedUserGroup = "UserGroup";

        /// <summary>
        /// Key that is used for getting maximum image size.
        /// </summary>
        public const string savedMaxImageSize = "MaxImageSize";

        /// <summary>
        /// Key that is used for getting imageType.
        /// </summary>
        public const string savedImageType = "ImageType";

        /// <summary>
        /// Key that is used for saving compression rate.
        /// </summary>
        public const string savedCompressionRate = "CompressionRate";


        /// <summary>
        /// Key that is used to save user job description.
        /// </summary>
        public const string savedJobDescription = "JobDescription";

        /// <summary>
        /// Key that is used to save user join date.
        /// </summary>
        public const string savedJoinDate = "JoinDate";

        /// <summary>
        /// Key that is used to ask if the app should show the balances time.
        /// </summary>
        public const string savedShowBalanceTime = "ShowBalanceTime";

        /// <summary>
        /// Key that is used to ask if the app should show the balances absence.
        /// </summary>
        public const string savedShowBalanceAbsence = "ShowBalanceAbsence";

        /// <summary>
        /// Key that is used to ask if the app should show time details at the absence request.
        /// </summary>
        public const string savedAreTimesShownAtAbsenceRequest = "AreTimesShownAtAbsenceRequest";

        /// <summary>
        /// Key that is used to ask if the app should show substitution details at the absence request.
        /// </summary>
        public const string savedIsSubstituionShownAtAbsenceRequest = "IsSubstituionShownAtAbsenceRequest";

        /// <summary>
        /// Key that is used to ask if approving request is allowed without substitution.
        /// </summary>
        public const string savedSubstitutionMandatory = "SubstitutionMandatory";

        /// <summary>
        /// Key that is used to store the flag if the user should set a new password.
        /// </summary>
        public const string savedShouldChangePassword = "ShouldChangePassword";

        /// <summary>
        /// Key to check if whistleblowing is enabled.
        /// </summary>
        public const string savedIsWhistleBlowingEnabled = "IsWhistleBlowingEnabled";

        /// <summary>
        /// Key to check if biometric login is enabled.
        /// </summary>
        public const string savedIsBiometricCheckNeeded = "IsBiometricCheckNeeded";

        /// <summary>
        /// Key to save whistleblowing URI.
        /// </summary>
        public const string savedWhistleBlowingURI = "WhistleBlowingURI";

        /// <summary>
        /// A string identifier to determine which time attest archive should be shown.
        /// </summary>
        public const string showTimeAttestArchive = "ZeitnachweisArchiv";

        /// <summary>
        /// A string identifier to determine which time attest archive should be shown.
        /// </summary>
        public const string savedTimeAttestArchive = "ShowTimeAttestArchive";

        /// <summary>
        /// A string identifier to forward the time attest to nortafen.
        /// </summary>
        public const string showTimeAttestForward = "ZeitnachweisWeiter";

        /// <summary>
        /// A string identifier to forward the time attest to nortafen.
        /// </summary>
        public const string savedTimeAttestForward = "ForwardTimeAttest";

        /// <summary>
        /// A string identifier to remember the SAML url.
        /// </summary>
        public const string savedSamlURL = "SamlURL";

        /// <summary>
        /// A string identifier to remember if there are any balances.
        /// </summary>
        public const string savedHasBalances = "HasBalances";

        /// <summary>
        /// A string identifier to remember balances.
        /// </summary>
        public const string savedTripTimesStatus = "TripTimesStatus";

        /// <summary>
        /// A string identifier to remember expenses.
        /// </summary>
        public const string savedExpensesStatus = "ExpensesStatus";

        /// <summary>
        /// A string identifier to remember kmbooks.
        /// </summary>
        public const string savedKMBookStatus = "KMBookStatus";

        /// <summary>
        /// A string identifier to remember accountings.
        /// </summary>
        public const string savedAccountingStatus = "AccountingStatus";

        /// <summary>
        /// A string identifier to remember retrenchment status.
        /// </summary>
        public const string savedRetrenchmentStatus = "RetrenchmentStatus";

        /// <summary>
        /// A string identifier to remember the forward expense to nortafen setting.
        /// </summary>
        public const string savedForwardExpenseToNORTAFEN = "ForwardExpenseToNORTAFEN";

        /// <summary>
        /// A string identifier to remember the forward travel to nortafen setting.
        /// </summary>
        public const string savedForwardTravelToNORTAFEN = "ForwardTravelToNORTAFEN";

        /// <summary>
        /// Storage key for the saved properties.
        /// </summary>
        public const string savedProperties = "Properties";

        /// <summary>
        /// Storage key for the saved module rights.
        /// </summary>
        public const string savedModuleRights = "ModuleRights";

        /// <summary>
        /// A string identifier to hold minimumCharacterCount for ToBeSet passwordpolicy.
        /// </summary>
        public const string minimumCharacterCount = "anzzeichen";

        /// <summary>
        /// A string identifier to hold categoryCount for ToBeSet passwordpolicy.
        /// </summary>
        public const string categoryCount = "anzkategorien";

        /// <summary>
        /// A string identifier to hold expiresIn for ToBeSet password.
        /// </summary>
        public const string expiresIn = "ablauf";

        /// <summary>
        /// A string idnetifier to hold maximumRetries for enterToken.
        /// </summary>
        public const string maximumRetries = "maxfehlversuche";

        /// <summary>
        /// A string identified to hold if a new token shoud be sent.
        /// </summary>
        public const string reuse = "wiederverwenden";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string noteUppercase = "Bemerkung";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string replacementUppercase = "Vertretung";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string acceptUppercase = "Genehmigung1";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string acceptSecondUppercase = "Genehmigung2";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string declineUppercase = "Abgelehnt1";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string declineSecondUppercase = "Abgelehnt2";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string cancelUppercase = "Storno";

        /// <summary>
        /// Upper case labels that come from backend.
        /// Can be used directly to distinct the kind of submit to process.
        /// </summary>
        public const string nameUppercase = "Name";

        /// <summary>
        /// The key for saving the login.
        /// </summary>
        public const string saveLogin = "savelogin";

        /// <summary>
        /// A string to use to retrieve the value of a dnpostit call related to languageselection.
        /// </summary>
        public const string postIt = "dnpostit";

        /// <summary>
        /// A string identifier to hold a description for a user.
        /// </summary>
        public const string userDescription = "userDesc";

        /// <summary>
        /// The expiration timestamp of a login.
        /// </summary>
        public const string expiration = "expiration";

        /// <summary>
        /// The tenant of a login.
        /// </summary>
        public const string tenant = "tenant";

        /// <summary>
        /// The calender code for the holidays.
        /// </summary>
        public const string calenderCode = "kalender_code";

        /// <summary>
        /// The firm number to identify the most peripheral unit in which an employee works.
        /// </summary>
        public const string firmNumberIdentifier = "fnr";

        /// <summary>
        /// The profile of a user.
        /// </summary>
        public const string profile = "profile";

        /// <summary>
        /// The job description of a user.
        /// </summary>
        public const string job = "beruf";

        /// <summary>
        /// A string identifier to hold the personalNumber of a user.
        /// </summary>
        public const string personalNumberIdentifier = "pnr";

        /// <summary>
        /// The date the user joined the group of companies.
        /// </summary>
        public const string joinDateCompany = "ekonzern";

        /// <summary>
        /// Contains the user's cost center.
        /// </summary>
        public const string costCenter = "costcenter";

        /// <summary>
        /// Contains the code of the user's cost center.
        /// </summary>
        public const string costCenterCode = "costcenter_code";

        /// <summary>
        /// Contains the user's cost unit.
        /// </summary>
        public const string costUnit = "costunit";

        /// <summary>
        /// Contains the code of the user's cost unit.
        /// </summary>
        public const string costUnitCode = "costunit_code";

        /// <summary>
        /// Determines if the input for travel time shoud be shown.
        /// </summary>
        public const string hasTravelTime = "reisezeit_ber";

        /// <summary>
        /// Determines if the input for driving time shoud be shown.
        /// </summary>
        public const string hasDrivingTime = "lenkzeit_ber";

        /// <summary>
        /// Contains the key for trip country description.
        /// </summary>
        public const string tripCountryDescriptionIdentifier = "tripCountry_besch";

        /// <summary>
        /// Contains the key for trip country.
        /// </summary>
        public const string tripCountryIdentifier = "tripCountry";

        /// <summary>
        /// Contains the key to decide if the GPS track of a trip time shoud be taken in the app.
        /// </summary>
        public const string timeGpsIdentifier = "mobilezeitgps";

        /// <summary>
        /// Contains the key of a trip type that matches to a specific wage type.
        /// </summary>
        public const string triptypeCode = "triptype_code";

        /// <summary>
        /// Contains the key of a travel class.
        /// </summary>
        public const string triptype = "triptype";

        /// <summary>
        /// Contains the key of a travel group that determines which wages to match.
        /// </summary>
        public const string travelgroupCode = "rgru_code";

        /// <summary>
        /// Contains the key of a travel group that determines which wages to match.
        /// </summary>
        public const string travelgroup = "rgru";

        /// <summary>
        /// Contains the key of a travel fee that levis the management fee 
        /// with which one gets the fees for the eating allowance.
        /// </summary>
        public const string feeLevelCode = "rgst_code";

        /// <summary>
        /// Contains the key of a travel fee that levis the management fee 
        /// with which one gets the fees for the eating allowance.
        /// </summary>
        public const string feeLevel = "rgst";

        /// <summary>
        /// An upload limit that sets a mas file size for upload.
        /// </summary>
        public const string uploadlimit = "uploadlimit";

        /// <summary>
        /// Key in rigths that lets us know from which settingnr to take the labels
        /// </summary>
        public const string timeAttestArchiveSettingNumber = "PZ ZNGEN Archiv";

        /// <summary>
        /// Key in rigths that lets us know from which settingnr to take the labels
        /// </summary>
        public const string timeAttestForwardSettingNumber = "PZ ZNGENWeiterleiten";

        /// <summary>
        /// The table definition for querys
        /// </summary>
        public const string tableDefinition = "tableDefinition";

        /// <summary>
        /// The key for a query string
        /// </summary>
        public const string query = "nortafenQueryString";

        /// <summary>
        /// The key for a method like GET, DELETE, UPDATE, PATCH
        /// </summary>
        public const string method = "method";

        /// <summary>
        /// The key for multiple queries
        /// </summary>
        public const string objectIdentifier = "object";

        /// <summary>
        /// The key for a query return behaviour, query shall always return JSON
        /// </summary>
        public const string returnAsJson = "returnAsJson";
    }
}
