/*
 * Drains the persisted job queue. While not cancelled, it picks the oldest eligible
 * scheduler-managed job from the JobDetail store, asks the job process factory for a matching
 * process and awaits it before choosing the next. Jobs with no known process are marked failed,
 * and jobs whose process reports failure are recreated for a later retry. The list is reloaded
 * from the store after each job, so state changes written during execution decide what runs next.
 * It returns Failure when offline or on any exception, Cancelled when the token stopped the loop,
 * and otherwise Success after sending a wake message for job scheduling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
    public class BackgroundService
    {
        private readonly CancellationToken _token;
        private readonly IJobProcessFactory _jobFactory;
        private readonly IStore<System.Collections.Generic.List<JobDetail>> _jobDetailStore;

        public BackgroundService(CancellationToken token)
        {
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();

            _jobDetailStore = storageFactory.GetListStore<JobDetail>();
            _jobFactory = UnityConfig.Container.Resolve<IJobProcessFactory>();
            _token = token;
        }

        public const int Success = 1;
        public const int Failure = 0;
        public const int Cancelled = 2;

        public async Task<int> Execute()
        {
            // The connectivity check happens before the try block, so this early Failure skips the
            // exit log in finally.
            if (!await ConnectionHelper.IsConnected())
                return Failure;

            Serilog.Log.Verbose(nameof(JobSchedulerService) + ": " + nameof(Execute) + ": Starting Task");
            try
            {
                var jobs = await _jobDetailStore.Load();
                Serilog.Log.Verbose($"{nameof(JobSchedulerService)}: {nameof(Execute)}: Jobs loaded({jobs?.Count ?? 0})");

                JobDetail job = null;

                if (jobs != null)
                    job = jobs.Where(j => j.IsManagedByScheduler && j.State == JobState.Created && (j.ScheduledAfter ?? DateTime.MinValue) <= DateTime.Now).OrderBy(j => j.LastUpdate).FirstOrDefault();

                if (job == null)
                    Serilog.Log.Verbose($"{nameof(JobSchedulerService)}: {nameof(Execute)}: No jobs found to execute");

                // Cancellation is checked only here, between jobs; a process that has started is
                // always awaited to completion.
                while (job != null && !_token.IsCancellationRequested)
                {
                    var registration = JobRegistration.Get(_jobDetailStore, job);

                    Serilog.Log.Verbose($"{nameof(JobSchedulerService)}: {nameof(Execute)}: Creating process for job");
                    var p = _jobFactory.GetJobProcess(job.Name, job.Arguments, job.Topic, registration);
                    if (p == null)
                    {
                        Serilog.Log.Warning(job.Name + " is not mapped to a known job.");
                        // An unmapped job name cannot run, so it is marked failed through its
                        // registration rather than recreated.
                        await registration.Failed(new NotImplementedException(job.Name + " is not mapped to a known job."));
                    }
                    else
                    {
                        Serilog.Log.Verbose($"{nameof(JobSchedulerService)}: {nameof(Execute)}: Starting job process");
                        //wait for job to finish
                        var success = await p.Execute();
                        Serilog.Log.Verbose($"{nameof(JobSchedulerService)}: {nameof(Execute)}: Finished job process: Succes={success}");

                        // A false result leads to RecreateJob being called with 10000. Exceptions
                        // thrown by the process are not caught here; they end the whole loop
                        // through the outer catch.
                        if (!success)
                        {
                            //if the process handling specifics went well, but the job wasn't run succesfully, it should be retried at a later time.
                            await registration.RecreateJob(10000);
                        }
                    }

                    //find the next job to execute
                    jobs = await _jobDetailStore.Load();
                    Serilog.Log.Verbose($"{nameof(JobSchedulerService)}: {nameof(Execute)}: Jobs loaded({jobs?.Count ?? 0})");

                    job = null;
                    if (jobs != null)
                        job = jobs.Where(j => j.IsManagedByScheduler && j.State == JobState.Created && (j.ScheduledAfter ?? DateTime.MinValue) <= DateTime.Now).OrderBy(j => j.LastUpdate).FirstOrDefault();
                }

                if (_token.IsCancellationRequested) return Cancelled;

                try
                {
                    // A failure to send the wake message is only logged, so it does not turn a
                    // completed run into Failure.
                    MessagingCenter.Instance.Send(new WakeJobSchedulingMessage(), "BackgroundSynchronization");
                }
                catch (Exception e)
                {
                    Serilog.Log.Warning(e, "WakeJob");
                }

                return Success;
            }
            catch (Exception e)
            {
                // Any exception while loading or running jobs abandons the rest of the queue for
                // this run.
                Serilog.Log.Error(e, $"{nameof(JobSchedulerService)} stopped due to an error.");
                return Failure;
            }
            finally
            {
                Serilog.Log.Verbose(nameof(JobSchedulerService) + ": " + nameof(Execute) + ": Exiting execute");
            }
        }
    }
}
