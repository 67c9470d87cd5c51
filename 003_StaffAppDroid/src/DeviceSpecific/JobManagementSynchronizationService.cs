using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using StaffApp.Core.Services;

namespace StaffApp.Droid.DeviceSpecific
{
    /// <summary>
    /// Runs the job management, periodically and when the app wakes the scheduling.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class JobManagementSynchronizationService : SynchronizationJobService
    {
        protected override Task Run(JobParameters jobParams, CancellationToken token)
        {
            return new JobManagementService(token).Execute();
        }
    }
}
