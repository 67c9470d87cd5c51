using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Com.Sage.AllaRix.Reusable.Caching;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Com.Sage.AllaRix.Reusable.Crypt;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.Localization;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.Exceptions;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Xamarin.Essentials;
using System.Text;
using Com.Sage.AllaRix.Reusable.Logging;
using System.Net;
using System.Net.Http;

namespace Com.Sage.AllaRix.Reusable.SessionManagement {
    /// <summary>
    /// For our Mobile Apps there is a SessionHandling. This Class can manage when to save the data, Create a SesseionHandling, 
    /// can return the logged on user and everything else that has something to do with that. It has Some simple Getter and 
    /// Setter functions but also some more complex (from both SessionLogin and SessionLogOff)
    /// </summary>
    public class SessionHandling
    {
        /// <summary>
        /// Set only through Init or the Instance setter; reading Instance before that throws
        /// InstanceNotSetException rather than returning null.
        /// </summary>
        private static SessionHandling instance = null;
        private static readonly object instanceLock = new object();

        public Func<Page> LoggedInLandingPage;

        public string SamlURL { get; set; } = string.Empty;

        public Version RequiredMiddlewareVersion { get; set; }
        public Version RequiredNORTAFENVersion { get; set; }
        public Version RequiredProgressVersion { get; set; }
        
        public LoginMethodPage LoginPage { get; set; }
        
        public Page NavigationPageForLogin { get; set; }

        /// <summary>
        /// the FirebaseToken contains a character series for each individual
        /// mobile device with which it can be clearly identified and thus receive messages from the Sage Middleware
        /// </summary>
        public string FirebaseToken { get; set; } = null;

        public IEncryptionProvider EncryptionProvider { get; set;} = new SHA1EncryptionProvider();

        public TravelSettings TravelSettings { get; set; }

        /// <value>The instance.</value>
        public static SessionHandling Instance
        {
            get
            {
                // for Thread securtiy
                lock (instanceLock)
                {
                    // The lock guards only the null check and assignment; the returned object
                    // itself is shared without locking.
                    if (instance == null)
                    {
                        throw new InstanceNotSetException();
                    }
                }

                return instance;
            }
            set
            {
                lock (instanceLock)
                {
                    instance = value;
                }
            }
        }

        public void LogOutAndReturnToLogin(bool sendLogouttoMiddleware = true)
        {
            // The error text is only copied to the login page when non-empty, so a page showing an
            // older error keeps it after a clean logout.
            var (ErrorMessageString, ErrorTextId) = Instance.LogOut(sendLogouttoMiddleware);

            if (!string.IsNullOrEmpty(ErrorMessageString))
            {
                LoginPage.ErrorMessageString = ErrorMessageString;
                LoginPage.ErrorTextId = ErrorTextId;
            }

            // Pops down to the root page of the login navigation in a single call.
            if (NavigationPageForLogin.Navigation.NavigationStack.Count > 1)
            {
                NavigationPageForLogin.Navigation.PopToRootAsync();
            }

            // Swapping MainPage must happen on the UI thread; the check avoids resetting the page
            // when it is already shown.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Application.Current.MainPage != NavigationPageForLogin)
                {
                    Application.Current.MainPage = NavigationPageForLogin;
                }
            });
        }

        /// <summary>
        /// this function must be called when starting the app to initialize the session. normally it is atempted to load a saved session
        /// </summary>
        public static async Task Init() {
            // Replaces any earlier instance, so handlers attached to the old one's events are
            // lost.
            Instance = new SessionHandling();
            await Instance.LoadSavedData();
        }

        /// <summary>
        /// this function can be used to save the current session as is. This is mainly used for fast saving after bigger changes.
        /// normaly it shouldnt be neccessary if done correctly when changing it updates itself usually
        /// </summary>
        public async Task SaveLoggedOnUserAsync() {
            // Serializes whatever LoggedOnUser holds, including null after a logout.
            await SecureStorage.SetAsync("user", JsonConvert.SerializeObject(LoggedOnUser));
        }

        /// <summary>
        /// this saved data is used to save logged on User.
        /// It will be null when there is no session active
        /// </summary>
        public User LoggedOnUser { get; set; }

        public event SessionEvent OnSessionCleanUp;

        public event SessionEvent OnSessionStarted;

        public async void SaveUserNameToSecureStorage(string userLoginName)
        {
            try {
                await SecureStorage.SetAsync("login.user_name", userLoginName);
            }
            catch (Exception ex) {
                Logger.Debug(ex.Message);
            }
        }

        public void DeleteUserNameFromSecureStorage() {
            try {
                SecureStorage.Remove("login.user_name");
            }
            catch (Exception ex) {
                Logger.Debug(ex.Message);
            }
        }

        /// <summary>
        /// The middleware URI is restored first because the language fetch below calls the
        /// middleware.
        /// </summary>
        public async Task LoadSavedData() {
            MiddlewareRequest.MiddleWareURI = await SecureStorage.GetAsync("middlewareURI");

            string saveJson = await SecureStorage.GetAsync("saveJson");
            // An old "saveJson" entry takes precedence over "user". It is converted, written in
            // the new format and removed, so the conversion runs at most once per device.
            if(saveJson != null) {
                //for transition from the old save format
                ExtractDataFromOldSaveFile(saveJson);
                await SaveLoggedOnUserAsync();
                SecureStorage.Remove("saveJson");
                await Language.FillLangDictFromMiddleWare();
            } else {
                string user = await SecureStorage.GetAsync("user");
                // Any failure while restoring is swallowed, so a corrupt save leaves a partly
                // filled state (for example LoggedOnUser set but TravelSettings null) and no
                // error.
                if (user != null)
                {
                    try
                    {
                        LoggedOnUser = JsonConvert.DeserializeObject<User>(user);

                        string travelSettingString = await SecureStorage.GetAsync("travelSettings");
                        TravelSettings = JsonConvert.DeserializeObject<TravelSettings>(travelSettingString);

                        await Language.FillLangDictFromMiddleWare();

                        string url = await SecureStorage.GetAsync("SamlURL");

                        SamlURL = url;
                    }
                    catch
                    {
                        //No user session to read
                    }
                }
            }
        }

        /// <summary>
        /// Fields read with a plain Value call (MaxImageSize through ShowBalanceAbsence) throw when
        /// absent, and the whole conversion is then logged and dropped, leaving LoggedOnUser null.
        /// </summary>
        private void ExtractDataFromOldSaveFile(string saveJson) {
            try {
                JObject saveJsonObject = JObject.Parse(saveJson);
                //middlewareURL havent been changed in the past, so if old data is missing middleware this is fill in
                if (saveJsonObject["MiddleWareURL"] != null)
                    MiddlewareRequest.MiddleWareURI = saveJsonObject["MiddleWareURL"]?.Value<string>();

                string token = FirebaseToken = saveJsonObject["FirebaseToken"]?.Value<string>();
                FirebaseToken = token;

                LoggedOnUser = new User {
                    Role = saveJsonObject["Role"]?.Value<string>(),
                    UserEMail = saveJsonObject["UserEMail"]?.Value<string>(),
                    UserName = saveJsonObject["UserName"]?.Value<string>(),
                    UserSession = saveJsonObject["UserSession"]?.Value<string>(),
                    UserLanguage = saveJsonObject["UserLanguage"]?.Value<string>(),
                    SysLanguage = saveJsonObject["SysLanguage"]?.Value<string>(),
                    UserGroup = saveJsonObject["UserGroup"]?.Value<string>(),
                    MaxImageSize = saveJsonObject["MaxImageSize"].Value<int>(),
                    ImageType = saveJsonObject["ImageType"].Value<string>(),
                    CompressionRate = saveJsonObject["CompressionRate"].Value<int>(),
                    JobDescription = saveJsonObject["JobDescription"].Value<string>(),
                    JoinDate = saveJsonObject["JoinDate"].Value<string>(),
                    ShowBalanceTime = saveJsonObject["ShowBalanceTime"].Value<Boolean>(),
                    ShowBalanceAbsence = saveJsonObject["ShowBalanceAbsence"].Value<Boolean>(),
                    SaveLogin = saveJsonObject["savelogin"] != null ? saveJsonObject["savelogin"].Value<Boolean>() : false
                };

                LoggedOnUser.ShowTimeAttestArchive = saveJsonObject["ShowTimeAttestArchive"]?.Value<Boolean>() ?? false;
                LoggedOnUser.AreTimesShownAtAbsenceRequest = saveJsonObject["AreTimesShownAtAbsenceRequest"]?.Value<Boolean>() ?? false;
                LoggedOnUser.IsSubstituionShownAtAbsenceRequest = saveJsonObject["IsSubstituionShownAtAbsenceRequest"]?.Value<Boolean>() ?? false;
                LoggedOnUser.SubstitutionMandatory = saveJsonObject["SubstitutionMandatory"]?.Value<Boolean>() ?? false;
                LoggedOnUser.ShouldChangePassword = saveJsonObject["ShouldChangePassword"]?.Value<Boolean>() ?? false;
                LoggedOnUser.IsWhistleBlowingEnabled = saveJsonObject["IsWhistleBlowingEnabled"]?.Value<Boolean>() ?? false;
                LoggedOnUser.IsBiometricCheckNeeded = saveJsonObject["IsBiometricCheckNeeded"]?.Value<Boolean>() ?? false;
                LoggedOnUser.WhistleBlowingURI = saveJsonObject["WhistleBlowingURI"]?.Value<string>();
                LoggedOnUser.HasBalances = saveJsonObject["HasBalances"]?.Value<Boolean>() ?? false;

                // These three flags default to true when missing, unlike the other booleans, which
                // default to false.
                LoggedOnUser.ForwardExpenseToNORTAFEN = saveJsonObject["ForwardExpenseToNORTAFEN"] == null || saveJsonObject["ForwardExpenseToNORTAFEN"].Value<Boolean>();
                LoggedOnUser.ForwardTravelToNORTAFEN = saveJsonObject["ForwardTravelToNORTAFEN"] == null || saveJsonObject["ForwardTravelToNORTAFEN"].Value<Boolean>();
                LoggedOnUser.ForwardTimeAttest = saveJsonObject["ForwardTimeAttest"] == null || saveJsonObject["ForwardTimeAttest"].Value<Boolean>();

                if (saveJsonObject["ModuleRights"] != null) {
                    // Each stored integer is cast to User.Rights as is, so a value outside the
                    // enum is still enabled.
                    foreach (int rightInt in saveJsonObject["ModuleRights"].Values<int>()) {
                        LoggedOnUser.EnableRight((User.Rights)rightInt);
                    }
                }

                SamlURL = saveJsonObject["SamlURL"]?.Value<string>();

                TravelSettings = new TravelSettings
                {
                    TripTimesStatus = saveJsonObject["TripTimesStatus"] == null ? "hidden" : saveJsonObject["TripTimesStatus"].Value<string>(),
                    ExpensesStatus = saveJsonObject["ExpensesStatus"] == null ? "hidden" : saveJsonObject["ExpensesStatus"].Value<string>(),
                    KMBookStatus = saveJsonObject["KMBookStatus"] == null ? "hidden" : saveJsonObject["KMBookStatus"].Value<string>(),
                    AccountingStatus = saveJsonObject["AccountingStatus"] == null ? "hidden" : saveJsonObject["AccountingStatus"].Value<string>(),
                    RetrenchmentStatus = saveJsonObject["RetrenchmentStatus"] == null ? "hidden" : saveJsonObject["RetrenchmentStatus"].Value<string>()
                };

                // A session without both e-mail and session token is treated as no session, and
                // OnSessionStarted is not raised.
                if (string.IsNullOrEmpty(LoggedOnUser.UserEMail) || string.IsNullOrEmpty(LoggedOnUser.UserSession))
                {
                    LoggedOnUser = null;
                }
                else
                {
                    OnSessionStarted?.Invoke();
                }
            }
            catch (Exception ex) {
                Logger.Error("Error reading userSaveFile: " + ex.Message);
            }
        }

        /// <summary>
        /// this must be called for log off. it will tell the server the log off.
        /// error messages are the return value expect if there is no connection
        /// with that a Line with return empty Strings will be returned
        /// </summary>
        public Tuple<string, int> LogOut(bool sendLogout = true) {
            string errorString = string.Empty;
            int textId = -1;

            //this function resets all current requests to the Server
            Cache.Reset();

            if (LoggedOnUser != null)
            {
                string userEMail = LoggedOnUser.UserEMail;
                // A session token starting with "EMP" selects the employee-app SAML logout path,
                // everything else the manager one.
                string appLogout = (LoggedOnUser.UserSession != null && LoggedOnUser.UserSession.StartsWith("EMP") ? "logoutEmpApp" : "logoutManApp");

                string samlUrl = SamlURL;

                //delete data from file
                SecureStorage.Remove("user");
                // SamlURL is cleared here; the copy taken above is used for the SAML logout below.
                SecureStorage.Remove("SamlURL");

                SamlURL = "";
                // Stored user entries are removed before the middleware logout is sent; the
                // in-memory user is still available for that request.
                LogOutNoUserFileDelete(sendLogout);

                if (!string.IsNullOrEmpty(samlUrl))
                {
                    if (sendLogout)
                    {
                        LogOutFromSAML(samlUrl, appLogout, userEMail, null, (ex, id) =>
                        {
                            if (!(ex is SamlLogOutResponseException))
                            {
                                errorString = ex.Message;
                                textId = id;
                            }
                        });
                    }
                }
            }

            return new Tuple<string, int>(errorString, textId);
        }

        /// <summary>
        /// Blocks on the HTTP call via Result. Only a non-OK status is reported through the error
        /// callback with text id 108; network exceptions are only logged.
        /// </summary>
        private void LogOutFromSAML(string samlUrl, string logOutUrlForAppType, string userEMail, Action success, Action<Exception, int> error)
        {
            try
            {
                HttpClient client = new HttpClient();
              
                StringBuilder logout = new StringBuilder();
                logout.Append(samlUrl);
                logout.Append(logOutUrlForAppType);
                logout.Append("?email=");
                logout.Append(userEMail);

                var requestUrl = logout.ToString();

                HttpStatusCode result = client.GetAsync(requestUrl).Result.StatusCode;

                if (HttpStatusCode.OK.Equals(result))
                {
                    if(success != null)
                    {
                        success();
                    }
                }
                else
                {
                    throw new SamlLogOutResponseException("LogOut am IdentityProvider fehlgeschlagen. Kontaktieren Sie Ihren Systemadministrator um diese Angelegenheit zu klären.");
                }
            }
            catch (SamlLogOutResponseException ex)
            {
                Logger.Error(ex.Message);
                error(ex, 108);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// does the same as LogOut but without deleting the stored user data.
        /// </summary>
        public void LogOutNoUserFileDelete(bool sendLogout = true) {
            // Cleanup handlers run while LoggedOnUser is still set.
            OnSessionCleanUp?.Invoke();


            if (sendLogout) {
                // logout. we send the http server the session token (with user)
                MiddlewareRequest.PostToMiddleware("login/logout", new UserAsUriParameter() { User = LoggedOnUser.UserEMail, Session = LoggedOnUser.UserSession }, false);
            }

            // reset stored data
            MiddlewareRequest.MiddlewareInfo = null;
            LoggedOnUser = null;
        }

        /// <summary>
        /// Logs the in.
        /// </summary>
        /// <returns>The in.</returns>
        public async Task LogIn(string logInPath, string username, string password, string FirebaseToken, string sessionType = "manapp")
        {
            // The nonce, salt and index must be fetched for this user before PasswordForRequest is
            // read; a null password is treated as empty.
            await SetUpEncryptionProviderWithDataFromMiddleware(password ?? "", username);

            var requestBody = new LoginRequestBody 
            {
                Data = new LoginRequestBody.LoginData
                {
                    NortafenUser = username,
                    NortafenPass = EncryptionProvider.PasswordForRequest,
                    NortafenType = sessionType,
                    FirebaseId = FirebaseToken
                } 
            };
       
            var response = await MiddlewareRequest.PostToMiddleware<User>(logInPath, requestBody, false);

            // Assigned before the status check so the error message from the response body can be
            // thrown below.
            LoggedOnUser = response.Item1;

            if (response.Item2 == System.Net.HttpStatusCode.OK)
            {
                //if there is something to update it's done here:
                await Language.FillLangDictFromMiddleWare();

                //save the data when there is data to save
                SecureStorage.SetAsync("user", JsonConvert.SerializeObject(LoggedOnUser));

                await FetchTravelSettings();
            }
            else
            {
                throw new ServerException(LoggedOnUser.ErrorMessage);
            }
        }

        public async Task FetchTravelSettings()
        {
            // Users without the travel right get empty default settings instead of a middleware
            // request.
            if (LoggedOnUser.ModuleRights.Contains(User.Rights.travel)) {
                var travelParameter = new UriParameter { Session = LoggedOnUser.UserSession };
                var settingsResponse = await MiddlewareRequest.GetFromMiddleware<TravelSettings>("travel/TravelElements", travelParameter);

                TravelSettings = settingsResponse.Item1;
            }
            else
            {
                TravelSettings = new TravelSettings();
            }

            SecureStorage.SetAsync("travelSettings", JsonConvert.SerializeObject(TravelSettings));
        }

        /// <summary>
        /// analyzes a url and spits it into pair such as this: ?value=hi  name = value and resultvalue = hi
        /// </summary>
        /// <returns>The URL parameter pairs.</returns>
        /// <param name="url">URL.</param>
        public Dictionary<string, string> GetURLParameterPairs(string url) {
            // Returns null, not an empty dictionary, when there is no query part.
            if (string.IsNullOrWhiteSpace(url) || !url.Contains("?")) {
                return null;
            }

            string[] mainsplit = url.Split('?');
            
            if (mainsplit.Length <= 1) {
                return null;
            }

            string[] mainpairs = mainsplit[1].Split('&');
            Dictionary<string, string> pairs = new Dictionary<string, string>();

            foreach (string pairString in mainpairs) {
                // Values are not URL-decoded; a value containing '=' is cut at it, and a repeated
                // name throws from Dictionary.Add.
                string[] pair = pairString.Split('=');
                pairs.Add(pair[0], pair.Length > 1 ? pair[1] : "");
            }

            return pairs;
        }

        public async Task SetUpEncryptionProviderWithDataFromMiddleware(string password, string user)
        {
            var parameter = new UserAsUriParameter { User = user };
            var response = await MiddlewareRequest.GetFromMiddleware<EncryptionData>("login/nounce", parameter);

            EncryptionProvider.SetUp(password ?? "", response.Item1.Salt, response.Item1.Nonce, response.Item1.Index);
        }

        public async void UpdateFirebaseToken(string newToken)
        {
            // After a restart the in-memory token is empty, so the last stored token is read to
            // tell the middleware which token is replaced.
            if (FirebaseToken == null) {
                FirebaseToken = await SecureStorage.GetAsync("firebaseid");

            }
            if (FirebaseToken != null) {
                var requestBody = new UpdateFirebaseRequestBody{OldToken = FirebaseToken, NewToken = newToken, ReturnAsJson = true};
                try
                {
                    await MiddlewareRequest.PostToMiddleware<StatusResponse>("data/updateFirebaseToken", requestBody, true);
                }
                catch (Exception ex)  //old request wasn't succesfull
                {
                    Logger.Debug("Error updating firebase token " + ex.Message);
                }
            }
            // The new token is stored even if the middleware update failed.
            SecureStorage.SetAsync("firebaseid", newToken);

            FirebaseToken = newToken;
        }
      
    }
}
