using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using StaffApp.Core.Services;

namespace StaffApp.Droid.DeviceSpecific
{
    /// <summary>
    /// Runs the login synchronization with the password that SynchronizationManager put in the job extras.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class LoginSynchronizationService : SynchronizationJobService
    {
        protected override Task Run(JobParameters jobParams, CancellationToken token)
        {
            return new LoginService(token, jobParams.Extras?.GetString("Password")).StartSync();
        }
    }
}
