/*
 * Obtains a login token with the stored credentials and persists it as the current login in
 * AppState. Unlike the authorized jobs, it can always run, since it produces the token they need.
 * Process asks the backend to authenticate, extends the returned token with the app version and
 * builds a TokenInfo. PostProcess then writes that token into LastKnownLoginState and broadcasts
 * the updated state. Failures are reported on "LoginSynchronization" with a message key that
 * separates rejected credentials from other errors.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Version;
using Refit;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Services.Jobs
{
    public class AuthenticationJob : IDownLoadJob<TokenInfo>
    {
        private readonly IBackendService _backendService;
        private readonly IStorageFactory _storageFactory;
        private readonly Credentials _credentials;
        private readonly Func<SimpleAES> _simpleAesFactory;
        private readonly IAppVersionNumber _appVersionNumber;

        public string Subject => "Login_Authentication";

        public string Topic { get; }

        /// <summary>
        /// Always true because no stored token is needed to log in.
        /// </summary>
        public bool CanExecute => true;

        public AuthenticationJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic,
            Credentials credentials,
            Func<SimpleAES> simpleAesFactory,
            IAppVersionNumber appVersionNumber)
        {
            _backendService = backendService;
            _storageFactory = storageFactory;

            Topic = topic;
            _credentials = credentials;
            _simpleAesFactory = simpleAesFactory;
            _appVersionNumber = appVersionNumber;
        }

        /// <summary>
        /// 401 and 403 are reported as "Exception_Api_Unauthorized", every other status as
        /// "Exception_Error". In both cases the method returns true and leaves the stored state
        /// untouched.
        /// </summary>
        public bool DownloadFailed(ApiException exception)
        {
            if (exception.StatusCode == HttpStatusCode.Unauthorized ||
                exception.StatusCode == HttpStatusCode.Forbidden)
            {
                Log.Error(exception, "Login authentication failed");
                var getLocalizationsFailedMessage = new LoginStateMessage
                {
                    IsSuccess = false,
                    Message = "Exception_Api_Unauthorized"
                };

                MessagingCenter.Instance.Send(getLocalizationsFailedMessage, "LoginSynchronization");
            }
            else
            {
                Log.Warning("Login return with statuscode {StatusCode}", exception.StatusCode);

                var getLocalizationsFailedMessage = new LoginStateMessage
                {
                    IsSuccess = false,
                    Message = "Exception_Error"
                };

                MessagingCenter.Instance.Send(getLocalizationsFailedMessage, "LoginSynchronization");
            }

            return true;
        }

        public bool PostDownloadFailed(Exception postDownloadException)
        {
            return true;
        }

        public async Task PostProcess(TokenInfo tokenInfo)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();

            // The null-conditional keeps a null tokenInfo from throwing here; the stored token
            // then becomes null, so CanExecute of the authorized jobs is false.
            appState.LastKnownLoginState.AuthenticationToken = tokenInfo?.Token;
            appState.LastKnownLoginState.Token = tokenInfo;
            // Marks localizations as current; the base job's auth-failure path sets this back to
            // true.
            appState.LastKnownLoginState.MustRefreshLocalizations = false;

            await appStateStore.SaveChanges(appState);

            MessagingCenter.Instance.Send(new AppStateMessage {State = appState}, "AppState");
        }

        /// <summary>
        /// The backend token is decrypted, the app version is appended after a comma, and the
        /// result is encrypted again, so the stored token carries the version. For example, a
        /// decrypted value "a" with version "1.2" becomes "a,1.2" before re-encryption.
        /// </summary>
        public async Task<TokenInfo> Process()
        {
            var authToken = await _backendService.Authenticate(_credentials);
            var decrypted = _simpleAesFactory().Decrypt(authToken);
            decrypted += "," + _appVersionNumber.Get();
            authToken = _simpleAesFactory().Encrypt(decrypted);

            // TokenInfo is built from the re-encrypted token and its plain form, which includes
            // the version suffix.
            return TokenInfo.Create(authToken, decrypted);
        }
    }
}
