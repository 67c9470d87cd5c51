/*
 * Static gateway for HTTP calls to the middleware. Each wrapper sends its request through one
 * shared ServiceClient and then checks the status code for an expired session. The client is
 * created lazily from MiddleWareURI and CustomTimeOut and is rebuilt whenever a non-null URI is
 * assigned, so both values must be set before the first request. GetNORTAFENVersionsFromMiddleware
 * loads MiddlewareInfo, which the version checks compare against; while it is null, every check
 * returns false. A 403 response logs the user out and shows a localized session message on the
 * login page.
 */
namespace Com.Sage.AllaRix.Reusable.Communication
{
    using global::System;
    using global::System.Diagnostics;
    using global::System.Net;
    using global::System.Threading.Tasks;
    using Com.Sage.AllaRix.Reusable.Caching;
    using Com.Sage.AllaRix.Reusable.Communication.Models;
    using Com.Sage.AllaRix.Reusable.Display;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient;
    using Com.Sage.AllaRix.Reusable.Logging;
    using Com.Sage.AllaRix.Reusable.SessionManagement;
    using Newtonsoft.Json;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class MiddlewareRequest
    {
        #region Public Properties

        /// <summary>
        /// Custom TimeOut for Service Client calls, normaly do not change
        /// </summary>
        public static int CustomTimeOut = 0;

        public static string AssignerURL { get; set; } = "https://api.assigner.example/";

        public static Action<Message> OnWebRequestException { get; set; } = null;

        public static AppType AppType;

        public static MiddlewareInfo MiddlewareInfo { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Evaluate if the passed Version is equal or bigger than the passed required Version
        /// </summary>
        public static bool CompareToRequiredVersion(Version requiredVersion, Version versionInstalled)
        {
            // True when requiredVersion is less than or equal to versionInstalled. For example,
            // 2.1 against 2.3 gives true and 2.4 against 2.3 gives false. A null on either side
            // gives false.
            return requiredVersion != null && versionInstalled != null && !(requiredVersion.CompareTo(versionInstalled) > 0);
        }

        private static ServiceClient httpServiceClient = null;

        private static string middleWareURI = null;

        /// <summary>
        /// Creates the client on first use from the current URI and timeout; the MiddleWareURI
        /// setter replaces it through the private setter.
        /// </summary>
        private static ServiceClient HttpServiceClient
        {
            get
            {
                if (httpServiceClient == null)
                {
                    httpServiceClient = new ServiceClient(MiddleWareURI, CustomTimeOut);
                }
                return httpServiceClient;
            }
            set
            {
                httpServiceClient = value;
            }
        }

        public static string MiddleWareURI
        {
            get
            {
                return middleWareURI;
            }
            set
            {
                middleWareURI = value;

                // A null URI keeps the existing client. A non-null URI builds a new client and
                // starts writing the URI to secure storage without awaiting the write.
                if (middleWareURI != null)
                {
                    HttpServiceClient = new ServiceClient(MiddleWareURI, CustomTimeOut);
                    _ = SecureStorage.SetAsync("middlewareURI", middleWareURI);
                }
            }
        }

        public static async Task GetNORTAFENVersionsFromMiddleware()
        {
            // Uses the uncached two-argument overload and keeps only the model, dropping the
            // status code.
            MiddlewareInfo = (await GetFromMiddleware<MiddlewareInfo>("MiddlewareInfo", null)).Item1;
        }

        #region Version Checks

        /// <summary>
        /// The caller's version is passed as the required one and the server's as the installed
        /// one. The check therefore passes when the server is at least the given version. The
        /// message is shown only on failure, and only when both a page and a message are given.
        /// </summary>
        private static bool CheckVersion(Version appVersion, Version serverVersion, Page pageToShowError, Message message)
        {
            bool versionIsAllowed = CompareToRequiredVersion(appVersion, serverVersion);

            if (!versionIsAllowed && pageToShowError != null && message != null)
            {
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(pageToShowError, message);
            }

            return versionIsAllowed;
        }

        /// <summary>
        /// Checks the Middleware Version to which appVersion is installed.
        /// </summary>
        public static bool CheckIfMiddlewareVersionIsAtLeast(Version version, Page pageToShowError = null, Message message = null)
        {
            return CheckVersion(version, MiddlewareInfo?.MiddlewareVersion, pageToShowError, message);
        }

        /// <summary>
        /// Checks the NORTAFEN Version to which appVersion is installed.
        /// </summary>
        public static bool CheckIfNORTAFENVersionIsAtLeast(Version version, Page pageToShowError = null, Message message = null)
        {
            return CheckVersion(version, MiddlewareInfo?.NORTAFENVersion, pageToShowError, message);
        }

        /// <summary>
        /// Checks the Progress Version to which appVersion is installed.
        /// </summary>
        public static bool CheckIfProgressVersionIsAtLeast(Version version, Page pageToShowError = null, Message message = null)
        {
            return CheckVersion(version, MiddlewareInfo?.ProgressVersion, pageToShowError, message);
        }

        #endregion Version Checks

        #region HTTP Wrappers

        /// <summary>
        /// Wrapper for HTTP Get
        /// </summary>
        public static async Task<(TModel, HttpStatusCode)> GetFromMiddleware<TModel>(string url, IHttpParameter parameters)
        {
            Logger.Debug("GetFromMiddleware : " + url);
            var (resultData, resultCode) = await HttpServiceClient.Get<TModel>(url, null, parameters);

            HandlePossibleSessionExpiration(resultCode);

            return (resultData, resultCode);
        }

        /// <summary>
        /// Wrapper for HTTP Get. This can be used to cache results.
        /// </summary>
        public static async Task<(TModel, HttpStatusCode)> GetFromMiddleware<TModel>(string url, IHttpParameter parameters, bool isCached = false)
        {
            string identifier = "";
            if (isCached)
            {
                // The cache key is the model type's full name plus the URL with its parameters
                // applied, so the same URL read as two types gives two entries.
                identifier = typeof(TModel).FullName + "-" + (string)url.WithSAGEUriParams(parameters).Url;
                object cachedData = Cache.Get(identifier);
                // A hit returns OK without a network call and without the session check; a null
                // entry or one of another type counts as a miss.
                if (cachedData is TModel)
                {
                    return ((TModel)cachedData, HttpStatusCode.OK);
                }
            }

            var (resultData, resultCode) = await HttpServiceClient.Get<TModel>(url, null, parameters);

            HandlePossibleSessionExpiration(resultCode);

            // Only OK responses are stored, so a failed read is sent again on the next call.
            if (isCached && resultCode == HttpStatusCode.OK)
            {
                Cache.Insert(identifier, resultData);
            }

            return (resultData, resultCode);
        }

        /// <summary>
        /// Wrapper for HTTP GetBytes
        /// </summary>
        public static async Task<(byte[], HttpStatusCode)> GetBytesFromMiddleware(string url, IHttpParameter parameters)
        {
            var (resultData, resultCode) = await HttpServiceClient.GetBytes(url, null, parameters);

            HandlePossibleSessionExpiration(resultCode);

            return (resultData, resultCode);
        }

        /// <summary>
        /// Wrapper for HTTP Post
        /// </summary>
        public static async Task<HttpStatusCode> PostToMiddleware(string url, object body, bool handlePossibleSessionExpiration = true)
        {
            // Calls the generic overload with its check turned off and runs the check here
            // instead, so the flag alone decides whether a 403 is handled.
            var (_, responseCode) = await PostToMiddleware<object>(url, body, false);

            if (handlePossibleSessionExpiration)
            {
                HandlePossibleSessionExpiration(responseCode);
            }

            return responseCode;
        }

        /// <summary>
        /// Wrapper for HTTP Post
        /// </summary>
        public static async Task<(TModel, HttpStatusCode)> PostToMiddleware<TModel>(string url, object body, bool handlePossibleSessionExpiration = true)
        {
            return await PostToMiddleware<TModel>(url, null, body, handlePossibleSessionExpiration);
        }

        /// <summary>
        /// Wrapper for HTTP Post
        /// </summary>
        /// <param name="requestBody"> to be Added as BODY for the POST.</param>

        public static async Task<(TModel, HttpStatusCode)> PostToMiddleware<TModel>(string url, IHttpParameter param, object requestBody, bool handlePossibleSessionExpiration = true)
        {
            var (resultData, resultCode) = await HttpServiceClient.Post<TModel>(url, null, param, requestBody);

            if (handlePossibleSessionExpiration)
            {
                HandlePossibleSessionExpiration(resultCode);
            }

            return (resultData, resultCode);
        }

        /// <summary>
        /// Renews session if a session expired erorr (403) occurs. Call this Method after Http Get or Post Methods, to ensure there is no need for another login due expired session.
        /// Renew Session sets LoggedOnUser and HttpServiceClient Session Id to Null.
        /// </summary>
        private static void HandlePossibleSessionExpiration(HttpStatusCode responseCode)
        {
            // Only 403 counts as an expired session; all other codes go back to the caller
            // untouched.
            if (responseCode == HttpStatusCode.Forbidden)
            {
                Message msg = new Message
                {
                    TitleId = 42,
                    Title = "Session ungültig",
                    Text = "Die Session ist ungültig oder abgelaufen. Ihre letzte Aktion konnte ev. nicht ausgeführt werden. Bitte melden Sie sich erneut an.",
                    TextId = 43,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
                Logger.Error(msg.Text);

                // Without a logged-on user the error is only logged, so further 403s after logout
                // show no message.
                if (SessionHandling.Instance.LoggedOnUser != null)
                {
                    SessionHandling.Instance.LogOutAndReturnToLogin(false);

                    // The alert is queued on the UI thread, because the wrapper may resume on any
                    // thread after its await.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(SessionHandling.Instance.NavigationPageForLogin, msg);
                    });
                }
            }
        }

        #endregion HTTP Wrappers

        #endregion Public Methods
    }
}
