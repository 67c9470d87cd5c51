/*
 * Base for download jobs that need a stored login. It reads the authentication token from the
 * persisted AppState and reports whether a job can run. It also turns 401 and 403 responses into a
 * logged-out state. Subclasses supply Process, which fetches and stores data, and PostProcess,
 * which records the result; both reach shared state only through the injected storage factory. On
 * an auth failure the stored login flags and token are cleared and the new state is broadcast on
 * the "AppState" channel; a "staffAppToOld" error body also raises a version error on
 * "LoginSynchronization".
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Refit;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Services.Jobs
{
    public abstract class AbstractAuthorizedDownLoadJob<T> : IDownLoadJob<T>
    {
        protected readonly IBackendService _backendService;
        protected readonly IStorageFactory _storageFactory;

        /// <summary>
        /// Reloads AppState on every read by blocking on the store's Load task, so the value
        /// reflects the latest saved login. The null-conditional access yields null when no state
        /// or login state exists.
        /// </summary>
        protected string AuthenticationToken
        {
            get
            {
                var appState = _storageFactory.GetItemStore<AppState>().Load().Result;
                return appState?.LastKnownLoginState?.AuthenticationToken;
            }
        }

        protected AbstractAuthorizedDownLoadJob(IBackendService backendService,
            IStorageFactory storageFactory,
            string topic)
        {
            _backendService = backendService;
            _storageFactory = storageFactory;

            Topic = topic;
        }

        public abstract string Subject { get; }

        public string Topic { get; }

        /// <summary>
        /// A job can run only once a non-empty token is stored; after DownloadFailed blanks the
        /// token to "", this turns false.
        /// </summary>
        public bool CanExecute => !string.IsNullOrEmpty(AuthenticationToken);

        /// <summary>
        /// Only 401 and 403 reset the login state; any other status falls through and returns true.
        /// The method returns false only when the error body names the too-old app version.
        /// </summary>
        public virtual bool DownloadFailed(ApiException exception)
        {
            if (exception.StatusCode == HttpStatusCode.Unauthorized ||
                exception.StatusCode == HttpStatusCode.Forbidden)
            {
                Log.Error(exception, "Login authentication failed");
                var appStateStore = _storageFactory.GetItemStore<AppState>();

                // Clearing the token and every initial-data flag, and asking for localizations to
                // be refreshed, makes CanExecute fail and marks all initial data as missing for
                // the next login.
                appStateStore.Load(appState =>
                {
                    appState.LastKnownLoginState.AuthenticationToken = "";
                    appState.LastKnownLoginState.HasInitialConfig = false;
                    appState.LastKnownLoginState.HasInitialGlobalConfig = false;
                    appState.LastKnownLoginState.HasInitialFeedbackItems = false;
                    appState.LastKnownLoginState.HasProfilePicture = false;
                    appState.LastKnownLoginState.Token = new TokenInfo();
                    appState.LastKnownLoginState.MustRefreshLocalizations = true;
                    appStateStore.SaveChangesAsync(appState);
                    MessagingCenter.Send(new AppStateMessage {State = appState}, "AppState");
                });


                if (exception.HasContent)
                {
                    // Deserialization errors are marked handled, so a malformed or non-JSON body
                    // yields null or a partly filled object instead of throwing from the failure
                    // handler.
                    var content = JsonConvert.DeserializeObject<ErrorMessage>(exception.Content, new JsonSerializerSettings
                    {
                        Error = (sender, error) => error.ErrorContext.Handled = true
                    });
                    if (content != null && content.Message == "staffAppToOld")
                    {
                        // The two parameters are passed in order: the app's version first, then
                        // the minimal version.
                        var versionErrorMessage = new LoginStateMessage
                        {
                            IsSuccess = false,
                            Message = "StaffappToOld_Error",
                            MessageParameters = new object[] { content.VersionErrorInfo.StaffAppVersion, content.VersionErrorInfo.MinimalVersion }
                        };
                        MessagingCenter.Instance.Send(versionErrorMessage, "LoginSynchronization");
                        return false;
                    }
                }
            }

            return true;
        }

        public virtual bool PostDownloadFailed(Exception postDownloadException)
        {
            return true;
        }

        public abstract Task PostProcess(T item);

        public abstract Task<T> Process();
    }
}
