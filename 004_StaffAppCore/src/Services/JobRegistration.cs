/*
 * A handle to one stored job entry, identified only by its Guid. The static factories append a new
 * Created entry to the job store and return a handle, and Get wraps an existing entry. The state
 * methods each reload the whole list, find the entry by id, set its state and LastUpdate, and
 * save. They then log and broadcast a JobUpdateMessage on "JobExecution" through MessagingCenter.
 * When the entry is no longer in the store, they return without doing anything.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
    public class JobRegistration
    {
        private readonly IStore<System.Collections.Generic.List<JobDetail>> _jobDetailsStore;
        /// <summary>
        /// The handle keeps no copy of the entry, only this id, so every call works on the latest
        /// saved list.
        /// </summary>
        private readonly Guid _jobId;

        private JobRegistration(IStore<System.Collections.Generic.List<JobDetail>> jobDetailsStore, Guid jobId)
        {
            _jobId = jobId;
            _jobDetailsStore = jobDetailsStore;
        }

        /// <summary>
        /// The LastUpdate set here is what CleanupOldJobs measures its five-minute in-progress
        /// timeout from.
        /// </summary>
        public async Task InProgress()
        {
            var jobDetails = await _jobDetailsStore.Load();
            var jobDetail = jobDetails.FirstOrDefault(d => d.Id == _jobId);
            if (jobDetail == null)
            {
                return;
            }

            jobDetail.State = JobState.InProgress;
            jobDetail.LastUpdate = DateTime.UtcNow;
            await _jobDetailsStore.SaveChanges(jobDetails);
            Log.Verbose($"InProgress Saved for job:'{_jobId}' Name:'{jobDetail.Name}'");
            // The message carries only the job id and is sent after SaveChanges has been awaited,
            // so a receiver that loads the store finds the new state.
            MessagingCenter.Instance.Send<JobUpdateMessage>(new JobUpdateMessage(_jobId), "JobExecution");
        }

        public async Task Finished()
        {
            var jobDetails = await _jobDetailsStore.Load();
            var jobDetail = jobDetails.FirstOrDefault(d => d.Id == _jobId);
            if (jobDetail == null)
            {
                return;
            }

            jobDetail.State = JobState.Finished;
            jobDetail.LastUpdate = DateTime.UtcNow;
            await _jobDetailsStore.SaveChanges(jobDetails);

            Log.Verbose($"Finished Saved for job:'{_jobId}' Name:'{jobDetail.Name}'");
            MessagingCenter.Instance.Send<JobUpdateMessage>(new JobUpdateMessage(_jobId), "JobExecution");
        }

        public async Task Failed(Exception exception)
        {
            var jobDetails = await _jobDetailsStore.Load();
            var jobDetail = jobDetails.FirstOrDefault(d => d.Id == _jobId);
            if (jobDetail == null)
            {
                return;
            }

            jobDetail.State = JobState.Failed;
            // The exception object itself is kept on the entry, just as CleanupOldJobs attaches a
            // TimeoutException to timed-out jobs.
            jobDetail.Exception = exception;
            jobDetail.LastUpdate = DateTime.UtcNow;
            await _jobDetailsStore.SaveChanges(jobDetails);

            Log.Verbose($"Exception Saved for job:'{_jobId}' Name:'{jobDetail.Name}'");
            MessagingCenter.Instance.Send<JobUpdateMessage>(new JobUpdateMessage(_jobId), "JobExecution");
        }

        /// <summary>
        /// The copy keeps name, topic, arguments and scheduler flag, and the original job is
        /// left unchanged. Returns null when the original is gone.
        /// </summary>
        public async Task<JobDetail> RecreateJob(int delayInMilliseconds)
        {
            var jobDetails = await _jobDetailsStore.Load();
            var jobDetail = jobDetails.FirstOrDefault(d => d.Id == _jobId);
            if (jobDetail == null)
            {
                return null;
            }

            // ScheduledAfter is the current UTC time plus the delay, so a delay of 30000 gives
            // thirty seconds later. No duplicate check is made here, unlike CreateBackground.
            var newDetail = new JobDetail()
            {
                Id = Guid.NewGuid(),
                IsManagedByScheduler = jobDetail.IsManagedByScheduler,
                LastUpdate = DateTime.UtcNow,
                State = JobState.Created,
                Name = jobDetail.Name,
                Topic = jobDetail.Topic,
                Arguments = jobDetail.Arguments,
                ScheduledAfter = DateTime.UtcNow.AddMilliseconds(delayInMilliseconds)
            };

            jobDetails.Add(newDetail);
            await _jobDetailsStore.SaveChanges(jobDetails);
            return newDetail;
        }

        /// <summary>
        /// Always appends a new Created entry with no arguments. IsManagedByScheduler is left at
        /// its default of false, so the duplicate guard in CreateBackground never matches entries
        /// made here.
        /// </summary>
        public static async Task<JobRegistration> CreateBlocking(IStore<System.Collections.Generic.List<JobDetail>> store,
            string subject, string topic)
        {
            var detail = new JobDetail()
                {Id = Guid.NewGuid(), Name = subject, Topic = topic, State = JobState.Created, LastUpdate = DateTime.UtcNow};
            var jobDetails = await store.Load();
            jobDetails.Add(detail);
            await store.SaveChanges(jobDetails);

            return new JobRegistration(store, detail.Id);
        }

        public static async Task<JobRegistration> CreateBackground(
            IStore<System.Collections.Generic.List<JobDetail>> store, string subject, string topic)
        {
            return await CreateBackground(store, subject, null, topic);
        }

        /// <summary>
        /// Returns null and saves nothing when an unfinished scheduler-managed entry already has
        /// the same name, arguments and topic. Arguments are compared with ==, so two null values
        /// count as equal. Callers must therefore handle a null handle.
        /// </summary>
        public static async Task<JobRegistration> CreateBackground(
            IStore<System.Collections.Generic.List<JobDetail>> store, string subject, string arguments, string topic)
        {
            var detail = new JobDetail()
            {
                Id = Guid.NewGuid(),
                Name = subject,
                Arguments = arguments,
                Topic = topic,
                State = JobState.Created,
                LastUpdate = DateTime.UtcNow,
                IsManagedByScheduler = true
            };

            var jobDetails = await store.Load();
            //Don't allow double management by scheduler
            if (jobDetails.Any(l => l.Name == detail.Name && l.Arguments == detail.Arguments &&
                                    l.Topic == detail.Topic &&
                                    !l.IsFinished() &&
                                    l.IsManagedByScheduler))
            {
                return null;
            }

            jobDetails.Add(detail);
            await store.SaveChanges(jobDetails);

            return new JobRegistration(store, detail.Id);
        }

        /// <summary>
        /// Does not touch the store and does not check that the entry exists; if it is missing, the
        /// state methods silently do nothing and RecreateJob returns null.
        /// </summary>
        public static JobRegistration Get(IStore<System.Collections.Generic.List<JobDetail>> store,
            JobDetail detail)
        {
            return new JobRegistration(store, detail.Id);
        }
    }
}
