/*
 * Runs the blocking first-start download sequence. It reads the persisted AppState to decide which
 * of four initial data sets are still missing, then downloads each in turn through a blocking
 * JobRegistration and a DownLoadProcess. Localisations are fetched whether or not the user is
 * logged in; configuration, global configuration and feedback items are fetched only when the
 * loaded state carries an authentication token. Any failed download ends the sequence with
 * Failure. The cancellation token is checked only between stages and is never handed to a running
 * download. When every stage completes for a logged-in state, it sends two messages on the
 * BackgroundSynchronization topic: one to start the job service and one to announce the
 * application-started sync.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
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
    public class AppSetupService
    {
        private readonly CancellationToken _token;
        private readonly IBackendService _backendService;
        private readonly IStorageFactory _storageFactory;

        /// <summary>
        /// Both dependencies are resolved from UnityConfig.Container, so the container must be
        /// configured before this is constructed.
        /// </summary>
        public AppSetupService(CancellationToken token)
        {
            _token = token;
            _backendService = UnityConfig.Container.Resolve<IBackendService>();
            _storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
        }

        /// <summary>
        /// These are StartSync's return codes; note that both Success and Cancelled are nonzero.
        /// </summary>
        public const int Success = 1;
        public const int Failure = 0;
        public const int Cancelled = 2;

        public async Task<int> StartSync()
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var jobDetailStore = _storageFactory.GetListStore<JobDetail>();
            // The state is loaded once, and every later flag and token check in this method reads
            // this same instance.
            var state = await appStateStore.Load();

            if (_token.IsCancellationRequested) return Cancelled;

            // This stage runs before the authentication check, so localisations are downloaded
            // even without a login.
            if (!state.LastKnownVersionState.HasLocalisations)
            {
                var job = new DownloadLocalizationJob(_backendService, _storageFactory, "BlockingSynchronization");
                // Each stage pairs a job with a blocking registration in the JobDetail store under
                // the BlockingSynchronization topic, and DownLoadProcess drives its lifecycle.
                var registration = await JobRegistration.CreateBlocking(jobDetailStore, job.Subject, "BlockingSynchronization");
                var process = new DownLoadProcess<List<Localization>>(job, registration);
                var success = await process.Execute();
                if (!success)
                    return Failure;
            }

            if (_token.IsCancellationRequested) return Cancelled;
            // Without a token the sequence stops here and still reports Success, so no
            // authenticated download is attempted.
            if (string.IsNullOrWhiteSpace(state.LastKnownLoginState.AuthenticationToken)) return Success;
            if (!state.LastKnownVersionState.HasInitialConfig)
            {
                var job = new DownloadConfigurationJob(_backendService, _storageFactory, "BlockingSynchronization");
                var registration = await JobRegistration.CreateBlocking(jobDetailStore, job.Subject, "BlockingSynchronization");
                var process = new DownLoadProcess<ConfigurationRules>(job, registration);
                var success = await process.Execute();
                if (!success)
                    return Failure;
            }

            // This stage is reached only with a token, and only if the configuration download
            // before it did not fail.
            if (!state.LastKnownVersionState.HasInitialGlobalConfig)
            {
                var job = new DownloadGlobalConfigurationJob(_backendService, _storageFactory, "BlockingSynchronization");
                var registration = await JobRegistration.CreateBlocking(jobDetailStore, job.Subject, "BlockingSynchronization");
                var process = new DownLoadProcess<List<GlobalConfiguration>>(job, registration);
                var success = await process.Execute();
                if (!success)
                    return Failure;
            }

            if (_token.IsCancellationRequested) return Cancelled;
            if (string.IsNullOrWhiteSpace(state.LastKnownLoginState.AuthenticationToken)) return Success;
            if (!state.LastKnownVersionState.HasInitialFeedbackItems)
            {
                var job = new DownloadFeedbackItemsJob(_backendService, _storageFactory, "BlockingSynchronization");
                var registration = await JobRegistration.CreateBlocking(jobDetailStore, job.Subject, "BlockingSynchronization");
                var process = new DownLoadProcess<List<FeedbackItem>>(job, registration);
                var success = await process.Execute();
                if (!success)
                    return Failure;
            }
            
            if (_token.IsCancellationRequested) return Cancelled;
            if (string.IsNullOrWhiteSpace(state.LastKnownLoginState.AuthenticationToken)) return Success;
            
            // These messages are sent only after every required download has succeeded for a state
            // that has a token.
            MessagingCenter.Instance.Send(new StartJobServiceMessage(), "BackgroundSynchronization");
            MessagingCenter.Instance.Send(new JobMessage("ApplicationStartedSync"), "BackgroundSynchronization");
            
            return Success;
        }
    }
}
