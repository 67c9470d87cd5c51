using System;

namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    /// <summary>
    /// Holds miscellaneous constants that need to be consistent all over the app.
    /// </summary>
    public class MiscConstants
    {
        /// <summary>
        /// Blank string.
        /// </summary>
        public const string blank = " ";

        /// <summary>
        /// Dot.
        /// </summary>
        public const string dot = ".";

        /// <summary>
        /// Colon.
        /// </summary>
        public const string colon = ":";

        /// <summary>
        /// Comma.
        /// </summary>
        public const string comma = ",";

        /// <summary>
        /// Dash.
        /// </summary>
        public const string dash = "-";

        /// <summary>
        /// Slash.
        /// </summary>
        public const string slash = "/";

        /// <summary>
        /// Question mark.
        /// </summary>
        public const string questionMark = "?";

        /// <summary>
        /// Equals.
        /// </summary>
        public const string equals = "=";

        /// <summary>
        /// Ampersand.
        /// </summary>
        public const string ampersand = "&";

        /// <summary>
        /// Euro.
        /// </summary>
        public const string euro = "€";

        /// <summary>
        /// Zero.
        /// </summary>
        public const string zero = "0";

        /// <summary>
        /// One.
        /// </summary>
        public const string one = "1";

        /// <summary>
        /// Digit four as a string.
        /// </summary>
        public const string four = "4";

        /// <summary>
        /// Digit five as a string.
        /// </summary>
        public const string five = "5";

        /// <summary>
        /// Twenty four as a string.
        /// </summary>
        public const string twentyFour = "24";

        /// <summary>
        /// Empty wamounting to zero euro.
        /// </summary>
        public const string emptyNumber = "0,00";

        /// <summary>
        /// String representation of <code>null</code>
        /// </summary>
        public const string nullAsString = "null";
        
        /// <summary>
        /// Open brace '{'.
        /// </summary>
        public const string braceOpen = "{";

        /// <summary>
        /// Close brace '}'.
        /// </summary>
        public const string braceClose = "}";

        /// <summary>
        /// The opening parentheses '('.
        /// used to envelope info for user in message box
        /// </summary>
        public const string parentheseOpen = "(";

        /// <summary>
        /// The closing parentheses ')'.
        /// used to envelope info for user in message box
        /// </summary>
        public const string parentheseClose = ")";


        /// <summary>
        /// A dollar.
        /// </summary>
        public const string dollar = "$";

        /// <summary>
        /// The string 'yes'.
        /// </summary>
        public const string yes = "yes";

        /// <summary>
        /// The string 'no'.
        /// </summary>
        public const string no = "no";

        /// <summary>
        /// The string 'ok'.
        /// </summary>
        public const string ok = "ok";

        /// <summary>
        /// The string 'success'.
        /// </summary>
        public const string success = "success";

        /// <summary>
        /// The string 'true'.
        /// </summary>
        public const string True = "true";

        /// <summary>
        /// The string 'false'.
        /// </summary>
        public const string False = "false";

        /// <summary>
        /// The string 'logout'.
        /// </summary>
        public const string logout = "logout";

        /// <summary>
        /// '00-00' time as string.
        /// </summary>
        public const string zeroTime = "00:00";

        /// <summary>
        /// 23:59:59 time as string.
        /// </summary>
        public const string nearlyMidnight = "23:59:59";

        /// <summary>
        /// German translation of commentary
        /// </summary>
        public const string commentary = "Kommentar";

        /// <summary>
        /// Used for time correction application.
        /// </summary>
        public const string correctionBlue = "ZKA1_blau";

        /// <summary>
        /// Used for time correction application.
        /// </summary>
        public const string deletion = "ZKA2_blau";

        /// <summary>
        /// Used for time correction application.
        /// </summary>
        public const string timeAdded = "ZKA3_blau";

        /// <summary>
        /// Used for time correction application.
        /// </summary>
        public const string correctionGrey = "ZKA1_grau";

        /// <summary>
        /// Used for time correction application
        /// </summary>
        public const string approvalBlue = "Ausreisser_blau";

        /// <summary>
        /// Used for time correction application.
        /// </summary>
        public const string correctionComment = "ZKA1_kommentar";

        /// <summary>
        /// Prefix of the default result of an Service Interface Call
        /// </summary>
        public const string jsonPrefix = "JSON";

        /// <summary>
        /// Content format for all json traffic.
        /// </summary>
        public const string jsonContentType = "application/json";

        /// <summary>
        /// Http GET method.
        /// </summary>
        public const string getMethod = "GET";

        /// <summary>
        /// Http POST method.
        /// </summary>
        public const string postMethod = "POST";

        /// <summary>
        /// Query wrap string required by ifap config.
        /// </summary>
        public const string requestWrapUnderscore = "tt_ajaxRequest";

        /// <summary>
        /// Query wrap string required by mobile connect config.
        /// </summary>
        public const string requestWrapDash = "tt-ajaxRequest";

        /// <summary>
        /// Http user header for middleware communication.
        /// </summary>
        public const string userHeader = "X-NORTAFEN-USER";

        /// <summary>
        /// Http session header for middleware communication.
        /// </summary>
        public const string sessionHeader = "X-NORTAFEN-SESSION";

        /// <summary>
        /// Http header that informs about middleware existance.
        /// </summary>
        public const string middlewareHeader = "x-powered-by";

        /// <summary>
        /// To identify if it's a middleware mock up instance.
        /// </summary>
        public const string middlewareMockupPrefix = "SAGE middleware server mock up ";

        /// <summary>
        /// To identify if it it a possible middleware instance.
        /// </summary>
        public const string middlewarePrefix = "SAGE middleware server ";

        /// <summary>
        /// Constant used to trigger ManApp specific function via call login.
        /// </summary>
        public const string manapp = "ManApp";

        /// <summary>
        /// Constant used to trigger EmpApp specific function via call login.
        /// </summary>
        public const string empapp = "EmpApp";

        /// <summary>
        /// Constant used to determine AppType as ManagerApp.
        /// </summary>
        public const string manappLowerCase = "manapp";

        /// <summary>
        /// Constant used to determine AppType as EmployeeApp.
        /// </summary>
        public const string empappLowerCase = "empapp";

        /// <summary>
        /// Constant used to trigger EmpApp specific function via call login.
        /// </summary>
        public const string employeeAppPrefix = "EMP";

        /// <summary>
        /// Custom scheme prefixes for EmpApp SAML EVIs via call login.
        /// </summary>
        public const string logoutEmpApp = "logoutEmpApp";

        /// <summary>
        /// Custom scheme prefixes for ManApp SAML EVIs via call login.
        /// </summary>
        public const string logoutManApp = "logoutManApp";

        /// <summary>
        /// SAML finished ok url.
        /// </summary>
        public const string samlOk = "finishok";

        /// <summary>
        /// SAML finished bad url.
        /// </summary>
        public const string samlBad = "finishbad";

        /// <summary>
        /// Constant value for an accessibility name of selected nodes
        /// </summary>
        public const string accent = "Accent";

        /// <summary>
        /// The exception text when a timeout occurs during a request.
        /// </summary>
        public const string timeoutExceptionText = "Zeitüberschreitung beim Verbinden.";

        /// <summary>
        /// The default name of a log file from which we can take mails for testing.
        /// (e.g. hitting a password forgotten link.
        /// </summary>
        public const string defaultFileName = "Default";

        /// <summary>
        /// The log file extension from which we can take mails for testing.
        /// (e.g. hitting a password forgotten link.
        /// </summary>
        public const string defaultFileExtention = "txt";

        /// <summary>
        /// Constant to send an url as paths to the system for precedence before userlanguage.
        /// </summary>
        public const string sysLanguage = "sysLanguage";

        /// <summary>
        /// Constant to send an url as paths to the system for precedence after syslanguage.
        /// </summary>
        public const string userLanguage = "userLanguage";

        /// <summary>
        /// Keychain/Securestorage key for login username.
        /// </summary>
        public const string secureStorageLoginUserName = "login.user_name";

        /// <summary>
        /// Key that is used to save middleware URI.
        /// </summary>
        public const string secureStorageMiddleWareURI = "middlewareURI";

        /// <summary>
        /// Keychain/Securestorage key for login token.
        /// </summary>
        public const string secureStorageUser = "user";

        /// <summary>
        /// Keychain/Securestorage key for the travelSettings.
        /// </summary>
        public const string secureStorageTravelSettings = "travelSettings";

        /// <summary>
        /// Error code for session expired as Number from middleware.
        /// </summary>
        public const int xhrErrorAccessDenied = 5;

        /// <summary>
        /// An xhrError that must not come through the nfd.
        /// </summary>
        public const int xhrErrorJsonOrBackend = 999;

        /// <summary>
        /// The time in Milliseconds during when the app tries to connect 
        /// again to any service after a first unsuccessful try.
        /// </summary>
        public const int waitHttpRetryMs = 2000;

        /// <summary>
        /// The time in Milliseconds during when the app tries to connect
        /// to any service while being an MangaerApp.
        /// </summary>
        public const int managerAppHttpRequestTimeOut = 300000;

        /// <summary>
        /// Regex for a control on unallowed characters on client side. Only backtick whitelist characters shall be sent.
        /// </summary>
        public const string regexWhitelist = "[^\\wÄÖÜäöü€@!\"€§$%&/()=?^{\\[\\]}\\\\\\n*+~'#;:_,.\\-\\s×÷]+";
    }
}
