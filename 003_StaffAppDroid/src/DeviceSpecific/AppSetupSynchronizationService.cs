/*
 * Runs the app-setup synchronization as an Android job. When the scheduler starts the job, a new
 * cancellation source is created and AppSetupService.StartSync runs on a thread-pool task.
 * OnStopJob cancels that source. SynchronizationManager schedules this service under its app-init
 * id.
 */
using System;
using System.Threading;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Java.Util;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using Xamarin.Forms;
using Exception = Java.Lang.Exception;

#pragma warning disable SA1600 // Elements should be documented

namespace StaffApp.Droid.DeviceSpecific
{
    [Service(Name = "com.privelia.StaffApp.AppSetupSynchronizationService", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class AppSetupSynchronizationService : JobService
    {
        /// <summary>
        /// Both callbacks share this field, and each start replaces it, so a stop cancels only the
        /// most recent run.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public override bool OnStartJob(JobParameters jobParams)
        {
            try
            {
                Log.Verbose($"Starting job for {nameof(AppSetupSynchronizationService)} with Id={jobParams.JobId}");
                _cancellationTokenSource = new CancellationTokenSource();
                // The work leaves the callback thread so OnStartJob can return at once, and the
                // job stays open until JobFinished is called.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        var service = new AppSetupService(_cancellationTokenSource.Token);
                        await service.StartSync();

                        // False tells the scheduler not to reschedule; this is reached only when
                        // StartSync completes without throwing.
                        JobFinished(jobParams, false);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, nameof(OnStartJob));
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(OnStartJob));
            }

            return true;
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            _cancellationTokenSource?.Cancel();
            // False means a job the system stops is not rescheduled.
            return false;
        }
    }
}
