/*
 * Performs one maintenance pass over the job queue through IJobProcessingService. It runs three
 * cleanup steps, then creates missing upload jobs and, for an authenticated user, missing periodic
 * download jobs. The token is checked before each step, so cancellation takes effect only between
 * steps. If any creation step returned true the result is SuccessNewData, otherwise SuccessNoData;
 * any exception becomes Failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using StaffApp.Core.Store;
using Unity;

namespace StaffApp.Core.Services
{
    public class JobManagementService
    {
        private readonly CancellationToken _token;
        private readonly IJobProcessingService _jobProcessingService;
        private readonly IStore<AppState> _appStateStore;

        public JobManagementService(CancellationToken token)
        {
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _jobProcessingService = UnityConfig.Container.Resolve<IJobProcessingService>();
            _appStateStore = storageFactory.GetItemStore<AppState>();
            _token = token;
        }



        /// <summary>
        /// This reads AppState by blocking on the store's Load task. A missing state, login state
        /// or token all count as not authenticated.
        /// </summary>
        protected bool IsAuthenticated { get { return !String.IsNullOrEmpty(_appStateStore.Load().Result?.LastKnownLoginState?.AuthenticationToken); } }

        /// <summary>
        /// These are Execute's return codes; Cancelled is 3 here, whereas AppSetupService and
        /// BackgroundService use 2.
        /// </summary>
        public const int SuccessNoData = 1;
        public const int SuccessNewData = 2;
        public const int Failure = 0;
        public const int Cancelled = 3;

        public async Task<int> Execute()
        {
            Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ": Starting Task");
            try
            {
                if (_token.IsCancellationRequested) return Cancelled;
                Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ": CleanupOldJobs");
                await _jobProcessingService.CleanupOldJobs();

                if (_token.IsCancellationRequested) return Cancelled;
                Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ":  CleanupDoubleExecutions");
                await _jobProcessingService.CleanupDoubleExecutions();

                if (_token.IsCancellationRequested) return Cancelled;
                Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ": CleanupRegistrations");
                await _jobProcessingService.CleanupRegistrations();

                var createdRequiredBlockingJobs = false;
                if (_token.IsCancellationRequested) return Cancelled;
                createdRequiredBlockingJobs = await _jobProcessingService.CreateMissingUploadJobs();

                if (_token.IsCancellationRequested) return Cancelled;
                Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ": CreateMissingPeriodicDownloadJobs");
                // Because | does not short-circuit, periodic download jobs are still created even
                // when upload jobs already were, while && skips them when the user is not
                // authenticated. For example, true from the upload step with no token gives true,
                // which maps to SuccessNewData.
                var result = createdRequiredBlockingJobs | (IsAuthenticated && await _jobProcessingService.CreateMissingPeriodicDownloadJobs());

                Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ": Job finished");
                return result ? SuccessNewData : SuccessNoData;
            }
            catch (Exception e)
            {
                Log.Error(e, $"{nameof(JobManagementService)} stopped due to an error.");
                return Failure;
            }
            finally
            {
                Log.Verbose(nameof(JobManagementService) + ": " + nameof(Execute) + ": Exiting execute");
            }
        }
    }
}
