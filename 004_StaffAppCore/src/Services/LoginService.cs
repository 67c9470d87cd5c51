/*
 * Runs login synchronization as a chain of blocking download steps. Each step builds a job,
 * registers it in the job detail store under "LoginSynchronization" and executes it through
 * DownLoadProcess. A step runs only when the stored login state says it is needed: authentication
 * when no token is stored, localizations when a refresh is flagged, and configuration, global
 * configuration and feedback items when their initial copies are missing. A failed step returns
 * Failure at once. The cancellation token is checked between groups of steps and returns
 * Cancelled. On success it publishes the login result and sends a startup-sync JobMessage and a
 * job service start message on the background channel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Version;
using Infrastructure.Shared.Extensions;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Jobs;
using StaffApp.Core.Store;
using Localization = StaffApp.Core.Store.Localization;
using GlobalConfiguration = StaffApp.Core.Store.GlobalConfiguration;
using FeedbackItem = StaffApp.Core.Store.FeedbackItem;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
    public class LoginService
    {
        /// <summary>
        /// StartSync returns one of these three codes as a plain int.
        /// </summary>
        public const int Success = 1;
        public const int Failure = 0;
        public const int Cancelled = 2;

        /// <summary>
        /// The token is only polled between steps and is not passed to any job, so a download
        /// already running is not interrupted by cancellation.
        /// </summary>
        private readonly CancellationToken _token;
        private readonly string _password;
        private readonly IBackendService _backendService;
        private readonly IStorageFactory _storageFactory;
        private readonly IStore<List<JobDetail>> _jobDetailstore;
        private readonly Func<SimpleAES> _simpleAesFactory;
        private readonly IAppVersionNumber _appVersionNumber;
        
        /// <summary>
        /// Dependencies are resolved from the Unity container at construction, so the container
        /// must be configured before a LoginService is created. The password is used only to build
        /// authentication credentials.
        /// </summary>
        public LoginService(CancellationToken token, string password)
        {
            _token = token;
            _password = password;
            _backendService = UnityConfig.Container.Resolve<IBackendService>();
            _storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _jobDetailstore = _storageFactory.GetListStore<JobDetail>();
            _simpleAesFactory = UnityConfig.Container.Resolve<Func<SimpleAES>>();
            _appVersionNumber = UnityConfig.Container.Resolve<IAppVersionNumber>();
        }

        public async Task<int> StartSync()
        {
	        // App state is read once and never reloaded, so every later check uses the values
	        // loaded at the start of the sync.
	        var appState = await _storageFactory.GetItemStore<AppState>().Load();

            // A null, empty or whitespace-only token triggers authentication with the stored
            // username and hostname plus the supplied password.
            if (string.IsNullOrWhiteSpace(appState.LastKnownLoginState.AuthenticationToken))
            {
	            var credentials = new Credentials
	            {
		            Username = appState.LastKnownLoginState.Username,
		            Password = _password,
		            Hostname = appState.LastKnownLoginState.Hostname
	            };
                var authenticationJob = new AuthenticationJob(_backendService, _storageFactory, "LoginSynchronization", credentials, _simpleAesFactory, _appVersionNumber);
	            // The job is registered before DownLoadProcess is created, and the process
	            // receives that registration along with the job.
	            var authenticationRegistration = await JobRegistration.CreateBlocking(_jobDetailstore, authenticationJob.Subject, "LoginSynchronization");
	            var tokenProcess = new DownLoadProcess<TokenInfo>(authenticationJob, authenticationRegistration);
	            
	            // Authentication and localization failures return without publishing a
	            // LoginStateMessage, unlike the configuration and feedback steps below.
	            if (!await tokenProcess.Execute())
                    return Failure;
            }

            // Cancellation is checked after authentication, after localizations and after both
            // configuration steps; it is not checked between the two configuration steps or after
            // feedback items.
            if (_token.IsCancellationRequested) return Cancelled;

            // Localizations are downloaded only when the stored state flags a refresh, even if
            // authentication just ran.
            if (appState.LastKnownLoginState.MustRefreshLocalizations)
            {
		        var localizationJob = new DownloadLocalizationJob(_backendService, _storageFactory, "BlockingSynchronization");
		        var localizationRegistration = await JobRegistration.CreateBlocking(_jobDetailstore, localizationJob.Subject, "LoginSynchronization");
                var localizationProcess = new DownLoadProcess<List<Localization>>(localizationJob, localizationRegistration);
	            
	            if (!await localizationProcess.Execute())
                    return Failure;
            }
            
            if (_token.IsCancellationRequested) return Cancelled;

            if (!appState.LastKnownLoginState.HasInitialConfig)
            {
		        var cmdJob = new DownloadConfigurationJob(_backendService, _storageFactory, "LoginSynchronization");
		        var cmdRegistration = await JobRegistration.CreateBlocking(_jobDetailstore, cmdJob.Subject, "LoginSynchronization");
                var cmdProcess = new DownLoadProcess<ConfigurationRules>(cmdJob, cmdRegistration);
	            // A configuration failure publishes an unsuccessful login message with the
	            // "Exception_Error" key before returning Failure.
	            if (!await cmdProcess.Execute())
	            {
		            var message = new LoginStateMessage { IsSuccess = false, Message = "Exception_Error" };
		            MessagingCenter.Instance.Send(message, "LoginSynchronization");
		            return Failure;
	            }
            }

            // Global configuration runs after configuration and only when its initial copy is
            // missing; a failure is reported the same way.
            if (!appState.LastKnownLoginState.HasInitialGlobalConfig)
            {
                var glbJob = new DownloadGlobalConfigurationJob(_backendService, _storageFactory, "LoginSynchronization");
                var glbRegistration = await JobRegistration.CreateBlocking(_jobDetailstore, glbJob.Subject, "LoginSynchronization");
                var glbProcess = new DownLoadProcess<List<GlobalConfiguration>>(glbJob, glbRegistration);
                if (!await glbProcess.Execute())
                {
                    var message = new LoginStateMessage { IsSuccess = false, Message = "Exception_Error" };
                    MessagingCenter.Instance.Send(message, "LoginSynchronization");
                    return Failure;
                }
            }

            if (_token.IsCancellationRequested) return Cancelled;

            // Feedback items are the last blocking step. Success is announced only after this step
            // passes or is skipped.
            if (!appState.LastKnownLoginState.HasInitialFeedbackItems)
            {
		        var feedbackJob = new DownloadFeedbackItemsJob(_backendService, _storageFactory, "LoginSynchronization");
		        var feedbackRegistration = await JobRegistration.CreateBlocking(_jobDetailstore, feedbackJob.Subject, "LoginSynchronization");
                var feedbackProcess = new DownLoadProcess<List<FeedbackItem>>(feedbackJob, feedbackRegistration);
	            if (!await feedbackProcess.Execute())
	            {
		            var message = new LoginStateMessage { IsSuccess = false, Message = "Exception_Error" };
		            MessagingCenter.Instance.Send(message, "LoginSynchronization");
		            
		            return Failure;
	            }
            }
            
            // The success message is sent before background work is requested, so listeners learn
            // the login result first.
            var loginMessage = new LoginStateMessage { IsSuccess = true };
            MessagingCenter.Instance.Send(loginMessage, "LoginSynchronization");
			
            Log.Verbose("Application: Initialize: Sending message to start the JobService in background after successful login");
			// Within this code, JobSchedulerService.ScheduleJobs handles this message once it is
			// initialized: it queues the startup downloads and then sends its own start message.
			MessagingCenter.Instance.Send(new JobMessage("ApplicationStartedSync"), "BackgroundSynchronization");
            MessagingCenter.Instance.Send(new StartJobServiceMessage(), "BackgroundSynchronization");
			
            return Success;
        }
    }
}
