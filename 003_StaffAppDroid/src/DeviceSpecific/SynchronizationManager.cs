/*
 * Maps messaging-center messages onto Android JobScheduler jobs. Init subscribes the handlers and
 * schedules a periodic job-management run. Each handler then builds a JobInfo for one job service
 * under its own fixed id and hands it to the shared scheduler field. That field is first set by
 * StartJobManagement or WakeJobScheduling, so Init must run with a non-null app context before the
 * login, app-setup, background or stop handlers can schedule or cancel anything.
 */
using System;
using System.Linq;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Java.Lang;
using Java.Util;
using Plugin.CurrentActivity;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using Xamarin.Forms;
using Exception = System.Exception;

#pragma warning disable SA1600 // Elements should be documented

namespace StaffApp.Droid.DeviceSpecific
{
    public class SynchronizationManager
    {
        /// <summary>
        /// The cached system scheduler stays null until StartJobManagement or WakeJobScheduling
        /// runs with an available context.
        /// </summary>
        private JobScheduler _jobScheduler;

        /// <summary>
        /// Distinct ids keep the jobs apart, because scheduling an id that is already pending
        /// replaces that job instead of adding a second one.
        /// </summary>
        private const int BackgroundJobId = 1;
        private const int AppInitJobId = 2;
        private const int LoginJobId = 3;
        private const int PeriodicJobId = 4;
        private const int ManualJobId = 5;

        public void Init()
        {
            // Unsubscribe first so that repeated calls do not register the listeners twice.
            MessagingCenter.Instance.Unsubscribe<AppSetupSynchronizationMessage>(
                this,
                "BlockingSynchronization");
            MessagingCenter.Instance.Unsubscribe<LoginSynchronizationMessage>(
                this,
                "LoginSynchronization");
            MessagingCenter.Instance.Unsubscribe<StartJobServiceMessage>(
                this,
                "BackgroundSynchronization");
            MessagingCenter.Instance.Unsubscribe<SleepJobServiceMessage>(
               this,
               "BackgroundSynchronization");
            MessagingCenter.Instance.Unsubscribe<WakeJobSchedulingMessage>(
               this,
               "BackgroundSynchronization");

            // resubscribe
            MessagingCenter.Instance.Subscribe<AppSetupSynchronizationMessage>(
                this,
                "BlockingSynchronization",
                StartAppSetupSynchronization);
            MessagingCenter.Instance.Subscribe<LoginSynchronizationMessage>(
                this,
                "LoginSynchronization",
                StartLoginSynchronization);
            // These three subscriptions share one message name and are told apart by message type:
            // start, stop and wake of background scheduling.
            MessagingCenter.Instance.Subscribe<StartJobServiceMessage>(
                this,
                "BackgroundSynchronization",
                InitScheduling);
            MessagingCenter.Instance.Subscribe<SleepJobServiceMessage>(
                this,
                "BackgroundSynchronization",
                StopScheduling);
            MessagingCenter.Instance.Subscribe<WakeJobSchedulingMessage>(
                this,
                "BackgroundSynchronization",
                WakeJobScheduling);

            // This runs after subscribing, so a null context skips the periodic job but leaves the
            // handlers registered.
            StartJobManagement();
        }

        /// <summary>
        /// Requests a prompt one-off run of the job-management service under the manual id, so the
        /// periodic job for the same service is not replaced.
        /// </summary>
        private void WakeJobScheduling(WakeJobSchedulingMessage obj)
        {
            var context = CrossCurrentActivity.Current.AppContext;
            if (context is null)
            {
                return;
            }

            _jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);

            Log.Verbose($"SynchronizationManager: Init: Scheduling JobManagementService");

            var componentName = new ComponentName(context, Class.FromType(typeof(JobManagementSynchronizationService)));
            // The 100 ms override deadline lets the job run even if its network constraint is not
            // yet met. Retries back off exponentially from 200 ms.
            var jobInfo = new JobInfo.Builder(ManualJobId, componentName)
                .SetOverrideDeadline(100L)
                .SetBackoffCriteria(200, BackoffPolicy.Exponential)
                .SetRequiredNetworkType(NetworkType.Any)
                .Build();

            _jobScheduler.Schedule(jobInfo);
        }

        /// <summary>
        /// Schedules the recurring job-management run. Calling Init again reschedules it under the
        /// same periodic id rather than adding a copy.
        /// </summary>
        private void StartJobManagement()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            if (context is null)
            {
                return;
            }

            _jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);
            Log.Verbose($"SynchronizationManager: Init: Scheduling JobManagementService");

            var componentName = new ComponentName(context, Class.FromType(typeof(JobManagementSynchronizationService)));
            var jobInfo = new JobInfo.Builder(PeriodicJobId, componentName)
                .SetPeriodic(960000) // periodic every 16 minutes
                .Build();

            _jobScheduler.Schedule(jobInfo);
            Log.Verbose($"SynchronizationManager: Init: JobManagementService scheduled");
        }

        /// <summary>
        /// Cancels only the background job. Any exception, including a null scheduler when no
        /// context was available earlier, is logged at information level and swallowed.
        /// </summary>
        private void StopScheduling(SleepJobServiceMessage obj)
        {
            Log.Verbose($"SynchronizationManager: StopScheduling: SleepJobServiceMessage received");

            try
            {
                _jobScheduler.Cancel(BackgroundJobId);
            }
            catch (Exception ex)
            {
                Log.Information(ex, "Error canceling the job {BackgroundJobId} (compensating bug in android 5.1.1)", BackgroundJobId);
            }

            Log.Verbose($"SynchronizationManager: StopScheduling: Cancel executed");
        }

        private void InitScheduling(StartJobServiceMessage obj)
        {
            var context = CrossCurrentActivity.Current.AppContext;

            if (context is null)
            {
                return;
            }

            Log.Verbose($"SynchronizationManager: InitScheduling: StartJobServiceMessage received");

            // A background job that is already pending is left alone, because scheduling again
            // under the same id would replace it and restart its timing.
            if (_jobScheduler.AllPendingJobs.Any(x => x.Id == BackgroundJobId))
            {
                // do nothing since it is scheduled in background. 
                return;
            }

            // Setup background job
            var componentName = new ComponentName(context, Class.FromType(typeof(BackgroundSynchronizationService)));
            // Backoff here starts at 30 s, longer than the 200 ms used by the other one-off jobs.
            var jobInfo = new JobInfo.Builder(BackgroundJobId, componentName)
                .SetOverrideDeadline(100L)
                .SetBackoffCriteria(30000, BackoffPolicy.Exponential)
                .SetRequiredNetworkType(NetworkType.Any)
                .Build();

            Log.Verbose($"SynchronizationManager: InitScheduling: Starting Execution");

            var scheduleResult = _jobScheduler.Schedule(jobInfo);
            // Schedule returns JobScheduler.ResultSuccess when the job is accepted, so the log
            // shows both the raw code and whether it matched.
            Log.Verbose($"{nameof(SynchronizationManager)}: {nameof(InitScheduling)}: Job scheduled: {scheduleResult} ({scheduleResult == JobScheduler.ResultSuccess})");
        }

        /// <summary>
        /// Schedules the login job under its own id; a second login message before it runs replaces
        /// the pending one.
        /// </summary>
        private void StartLoginSynchronization(LoginSynchronizationMessage msg)
        {
            var context = CrossCurrentActivity.Current.AppContext;

            if (context is null)
            {
                return;
            }

            //  Setup background job
            var bundle = new PersistableBundle();
            bundle.PutString("Password", msg.Password);

            var componentName = new ComponentName(context, Class.FromType(typeof(LoginSynchronizationService)));
            var jobInfo = new JobInfo.Builder(LoginJobId, componentName)
                .SetExtras(bundle)
                .SetOverrideDeadline(100L)
                .SetBackoffCriteria(200, BackoffPolicy.Exponential)
                .SetRequiredNetworkType(NetworkType.Any)
                .Build();

            _jobScheduler.Schedule(jobInfo);
        }

        private void StartAppSetupSynchronization(AppSetupSynchronizationMessage message)
        {
            var context = CrossCurrentActivity.Current.AppContext;

            if (context is null)
            {
                return;
            }

            //  Setup background job
            var componentName = new ComponentName(context, Class.FromType(typeof(AppSetupSynchronizationService)));
            // Unlike the other one-off jobs, this one sets no backoff criteria.
            var jobInfo = new JobInfo.Builder(AppInitJobId, componentName)
                .SetOverrideDeadline(100L)
                .SetRequiredNetworkType(NetworkType.Any)
                .Build();

            _jobScheduler.Schedule(jobInfo);
        }
    }
}
