/*
 * Housekeeping over the persisted job list and the stored execution registrations. It trims the
 * job history, removes older duplicates among pending jobs, and drops registrations that are no
 * longer needed. It also queues upload and planning download jobs that are missing. Each method
 * loads a whole list from its store, changes it in memory and saves the whole list back. The two
 * Create methods queue jobs through JobRegistration.CreateBackground with topic
 * "BackgroundSynchronization" and return true when they reached that call, signalling that another
 * pass may be wanted.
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
    public class JobProcessingService : IJobProcessingService
    {
        private readonly IStorageFactory _storageFactory;

        /// <summary>
        /// Holds the same list of job entries that JobRegistration handles read and write, because
        /// this store is passed to CreateBackground below.
        /// </summary>
        private readonly IStore<System.Collections.Generic.List<JobDetail>> _jobDetailStore;

        private readonly IStore<System.Collections.Generic.List<ExecutionRegistration>>
            _executionRegistrationStore;

        private readonly IStore<System.Collections.Generic.List<Planning>> _planningStore;

        public JobProcessingService(IStorageFactory storageFactory)
        {
            _storageFactory = storageFactory;
            _jobDetailStore = _storageFactory.GetListStore<JobDetail>(true);
            _executionRegistrationStore =
                _storageFactory.GetListStore<ExecutionRegistration>(false);
            _planningStore = _storageFactory.GetListStore<Planning>(false);
        }

        /// <summary>
        /// Keeps every Created and InProgress entry, the five most recently updated Finished
        /// entries, and a budgeted number of the newest Failed entries. Any entry in another state,
        /// and any older finished or failed entry, is dropped when the list is saved.
        /// </summary>
        public async Task CleanupOldJobs()
        {
            var fileInfos = await _jobDetailStore.Load();
            var createdJobs = fileInfos
                .Where(x => x.State == JobState.Created)
                .ToList();

            var inProgressJobs = fileInfos
                .Where(x => x.State == JobState.InProgress)
                .ToList();

            var finishedJobs = fileInfos
                .Where(x => x.State == JobState.Finished)
                .OrderByDescending(x => x.LastUpdate)
                .Take(5)
                .ToList();

            var currentDateTime = DateTime.UtcNow;

            //Set jobs failed when jobs are in progress for more then 5 minutes
            foreach (var fi in inProgressJobs.Where(p => (currentDateTime - p.LastUpdate).TotalMinutes > 5))
            {
                // Timed-out entries are changed in place, so the objects stay in inProgressJobs
                // and still count toward its size in the budget below.
                fi.State = JobState.Failed;
                fi.Exception = new TimeoutException("Job is busy more then 5 minutes");
            }

            // Example: 3 created, 2 in progress and 5 finished leave 30 - 10 = 20 failed slots.
            // With 25 created, 0 in progress and 5 finished the result is 0, which is raised to
            // 10. So failed jobs always get at least ten slots, and the total can go above thirty.
            var restItems = 30 - createdJobs.Count - inProgressJobs.Count - finishedJobs.Count;
            if (restItems < 10)
            {
                restItems = 10;
            }

            var failedJobs = fileInfos
                .Where(x => x.State == JobState.Failed)
                .OrderByDescending(x => x.LastUpdate)
                .Take(restItems)
                .ToList();

            // The kept groups are merged and sorted newest first by LastUpdate before being saved.
            fileInfos = createdJobs
                .Concat(inProgressJobs)
                .Concat(finishedJobs)
                .Concat(failedJobs)
                .OrderByDescending(x => x.LastUpdate).ToList();


            await _jobDetailStore.SaveChanges(fileInfos);
        }

        /// <summary>
        /// Only Created and InProgress entries are considered. They are grouped by name, arguments
        /// and state concatenated into one key, so a Created and an InProgress copy of the same job
        /// land in different groups and both stay. In a group of two or more, every entry whose
        /// LastUpdate is below the group's maximum is removed, and entries tied at the maximum all
        /// remain.
        /// </summary>
        public async Task CleanupDoubleExecutions()
        {
            var jobDetails = await _jobDetailStore.Load();

            var doubleExecutions = jobDetails.Where(j => j.State == JobState.Created || j.State == JobState.InProgress)
                .GroupBy(j => $"{j.Name}{j.Arguments}{j.State}")
                .Where(g => g.Count() > 1)
                .SelectMany(g => g.Where(j => j.LastUpdate != g.Max(m => m.LastUpdate)));

            foreach (var jobDetail in doubleExecutions)
            {
                jobDetails.Remove(jobDetail);
                Log.Verbose($"Cleanup double execution {jobDetail.Name} {jobDetail.Arguments}");
            }

            await _jobDetailStore.SaveChanges(jobDetails);
        }

        /// <summary>
        /// A registration linked to any currently loaded planning is always kept. Among the
        /// unlinked ones, synced registrations are removed. Unsynced ones are removed when they
        /// have no work start time or their start date is more than eight days before today's local
        /// date. Example: a start ten days ago is removed, while exactly eight days gives a
        /// TimeSpan equal to the limit and is kept.
        /// </summary>
        public async Task CleanupRegistrations()
        {
            var registrations = await _executionRegistrationStore.Load();

            var planningLoading = await _planningStore.Load();
            // The lookup serves as a set of planning GUIDs for the Contains checks below.
            var planningGuids = planningLoading.ToLookup(x => x.ReferenceGuid);
            var remainingRegistrations = registrations.Where(r =>
                !r.PlanningGuids.Any(regPlanGuid => planningGuids.Contains(regPlanGuid))).ToList();

            //Cleanup all syncronized registrations
            foreach (var sync in remainingRegistrations.Where(r => r.IsSynced).ToList())
            {
                registrations.Remove(sync);
                Log.Verbose(
                    $"Cleanup synced registrations {string.Join(";", sync.PlanningGuids)} {sync?.StartExecution?.WorkStartTime} {sync?.StopExecution?.WorkEndTime}");
            }

            foreach (var old in remainingRegistrations.Where(r =>
                !r.IsSynced && (!r.StartExecution.WorkStartTime.HasValue ||
                                (DateTime.Today - r.StartExecution.WorkStartTime.Value.Date) >
                                TimeSpan.FromDays(8))).ToList())
            {
                registrations.Remove(old);
                Log.Verbose(
                    $"Cleanup old registrations {string.Join(";", old.PlanningGuids)} {old?.StartExecution?.WorkStartTime} {old?.StopExecution?.WorkEndTime}");
            }

            await _executionRegistrationStore.SaveChanges(registrations);
        }

        /// <summary>
        /// A registration needs a job when it is neither synced nor pending and no unfinished
        /// ExecutionUpload entry has arguments equal to its planning GUIDs joined by ';'. Matching
        /// is on that exact string, so the GUID order must be the same. Example: GUIDs a and b give
        /// "a;b".
        /// </summary>
        public async Task<bool> CreateMissingUploadJobs()
        {
            var jobs = await _jobDetailStore.Load();
            var registrations = await _executionRegistrationStore.Load();
            var shouldRecall = false;

            var notSyncedRegistrations = registrations.Where(r => !r.IsSynced && !r.Pending).ToList();
            var unstartedAndPendingPlanningGuids = jobs
                .Where(j => !j.IsFinished() && j.Name == "ExecutionUpload")
                .ToLookup(x => x.Arguments);

            var unstartedRegisteredRegistrations =
                notSyncedRegistrations.Where(r =>
                    !unstartedAndPendingPlanningGuids.Contains(string.Join(";", r.PlanningGuids)));

            //Check if there are unstarted, "pending"(running) jobs that match both the planning guids. For now, if we can't find it, recreate it.
            foreach (var registration in unstartedRegisteredRegistrations)
            {
                // JobMessage here only carries the job name and the joined arguments into
                // CreateBackground.
                var jobMessage = new JobMessage("ExecutionUpload")
                    {Arguments = string.Join(";", registration.PlanningGuids)};
                // The job list was loaded once before the loop, but CreateBackground reloads the
                // store and refuses a second unfinished scheduler-managed job with the same name,
                // arguments and topic. Two registrations with identical GUIDs therefore produce
                // one job.
                await JobRegistration.CreateBackground(_jobDetailStore, jobMessage.JobName,
                    jobMessage.Arguments, "BackgroundSynchronization");
                Log.Verbose($"Created missing upload job for {string.Join(";", registration.PlanningGuids)}");
                shouldRecall = true;
            }

            return shouldRecall;
        }


        /// <summary>
        /// A planning download is queued only when no PlanningDownload entry is unfinished and the
        /// newest one, by LastUpdate, is missing or more than fifteen minutes old. Example: newest
        /// updated at 10:00 UTC, called at 10:14 queues nothing, called at 10:16 queues a job.
        /// </summary>
        public async Task<bool> CreateMissingPeriodicDownloadJobs()
        {
            var jobs = await _jobDetailStore.Load();
            var shouldRecall = false;
            var planningJobs = jobs.Where(j => j.Name == "PlanningDownload")
                .OrderByDescending(j => j.LastUpdate).ToList();


            if (!planningJobs.Any(j => !j.IsFinished()))
            {
                var latestJob = planningJobs.FirstOrDefault();
                // 15 min has passed or never executed it
                if (latestJob == null || ((DateTime.UtcNow - latestJob.LastUpdate) > TimeSpan.FromMinutes(15)))
                {
                    // This overload stores null arguments for the new job.
                    await JobRegistration.CreateBackground(_jobDetailStore,
                        "PlanningDownload",
                        "BackgroundSynchronization");
                    shouldRecall = true;
                }
            }

            return shouldRecall;
        }
    }
}
