/*
 * An Android job service whose job builds a new BackgroundService on every run, bound to that
 * run's cancellation token. Starting, finishing and stopping the job are left to the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using StaffApp.Core.Services;

namespace StaffApp.Droid.DeviceSpecific
{
    /// <summary>
    /// Runs one pass of the background synchronization.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class BackgroundSynchronizationService : SynchronizationJobService
    {
        protected override Task Run(JobParameters jobParams, CancellationToken token)
        {
            return new BackgroundService(token).Execute();
        }
    }
}
