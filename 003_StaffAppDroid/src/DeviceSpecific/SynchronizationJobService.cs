/*
 * The base class of the app's Android synchronization jobs. OnStartJob creates a fresh token, runs
 * the subclass's Run on a pool thread and returns at once. The job is reported finished once Run
 * completes or throws. OnStopJob only cancels that token, so Run has to watch it to end early.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App.Job;
using Serilog;

#pragma warning disable SA1600 // Elements should be documented

namespace StaffApp.Droid.DeviceSpecific
{
    /// <summary>
    /// Job service that runs one 004 synchronization on a background task and finishes the job
    /// when it is done; OnStopJob cancels it.
    /// </summary>
    public abstract class SynchronizationJobService : JobService
    {
        /// <summary>
        /// Replaced on every start, and OnStopJob cancels whichever source is held at that moment.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        protected abstract Task Run(JobParameters jobParams, CancellationToken token);

        public override bool OnStartJob(JobParameters jobParams)
        {
            Log.Verbose($"Starting job for {GetType().Name} with Id={jobParams.JobId}");
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;
            Task.Run(async () =>
            {
                try
                {
                    await Run(jobParams, token);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, nameof(OnStartJob));
                }

                // Reached after an exception too, so a failing Run still ends the job. Passing
                // false asks for no reschedule.
                JobFinished(jobParams, false);
            });

            // Returning true tells Android the work goes on in the background until JobFinished is
            // called.
            return true;
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            _cancellationTokenSource?.Cancel();
            // Returning false means a job stopped by the system is not rescheduled.
            return false;
        }
    }
}
