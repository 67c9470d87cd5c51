namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    /// <summary>
    /// Holds the relative URL address to the services.
    /// Some server services are implemented with XHR. The implementation of the XHR call in the services expects another JSON than the break of the service.
    /// </summary>
    public class UrlConstants
    {
        /// <summary>
        /// relative url for Evi and the appropriate Account of the user
        /// </summary>
        public const string assignerUrl = "https://api.assigner.example/";
        
        /// <summary>
        /// Format for retrieving documents.
        /// </summary>
        public const string documentsUrl = "documents/{0}/{1}/{2}/Reisedetail/document.{3}";

        /// <summary>
        /// Format for retrieving pdf documents.
        /// </summary>
        public const string pdfUrl = "pdf/{0}/{1}/{2}/Zeitnachweis/document";

        /// <summary>
        /// The url to get the version of the middleware NORTAFEN.
        /// </summary>
        public const string middlewareInfoUrl = "MiddlewareInfo";

        /// <summary>
        /// The url to check progress service if a middleware is running.
        /// </summary>
        public const string checkProgressUrl = "login/checkProgress";

        /// <summary>
        /// Url extension for retrieving label settings.
        /// </summary>
        public const string labels = "label/labels";

        /// <summary>
        /// Url extension for requesting password policy ToBeSet.
        /// </summary>
        public const string passwordSettings = "password/settings";

        /// <summary>
        /// Url extension for ToBeSet new password.
        /// </summary>
        public const string password = "password/password";

        /// <summary>
        /// Url extension to request new token.
        /// </summary>
        public const string passwordToken = "password/requestToken";

        /// <summary>
        /// Url extension to end session.
        /// </summary>
        public const string logout = "login/logout";

        /// <summary>
        /// Url extension to get travel elements.
        /// </summary>
        public const string travelElements = "travel/TravelElements";
        
        /// <summary>
        /// Relative part named endpoint; its value equals JsonConstants.endpoint.
        /// </summary>
        public const string endpoint = "endpoint";

        /// <summary>
        /// Login paths, relative to the middleware base URI. The nonce path keeps the "nounce"
        /// spelling that JsonConstants.nonce also uses.
        /// </summary>
        public const string nonce = "login/nounce";

        /// <summary>
        /// Employee login path; loginAsManager is the manager counterpart.
        /// </summary>
        public const string loginAsEmployee = "login/logonAsEmployee";

        /// <summary>
        /// Manager login path.
        /// </summary>
        public const string loginAsManager = "login/logonAsManager";

        /// <summary>
        /// Path used to query the login method.
        /// </summary>
        public const string loginMethod = "login/loginMethod";

        /// <summary>
        /// Path used to send an updated Firebase token.
        /// </summary>
        public const string updateFirebaseToken = "data/updateFirebaseToken";

        /// <summary>
        /// SAML login names per app type, matching the EmpApp and ManApp constants in
        /// MiscConstants.
        /// </summary>
        public const string samlLoginAsEmployee = "loginEmpApp";

        /// <summary>
        /// SAML login name for the manager app.
        /// </summary>
        public const string samlLoginAsManager = "loginManApp";

        /// <summary>
        /// Path used to retrieve the user settings.
        /// </summary>
        public const string userSettings = "data/UserSettings";
    }
}
