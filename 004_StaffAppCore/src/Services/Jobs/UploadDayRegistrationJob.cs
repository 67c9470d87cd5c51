/*
 * Uploads finished day registrations that are not yet synced to the backend, one request per
 * registration. Each one is marked synced and updated in the local store right after its upload.
 * The post-processing step then writes back only the entries still unsynced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Refit;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;
using DayRegistration = StaffApp.Core.Store.DayRegistration;

namespace StaffApp.Core.Services.Jobs
{
    internal class UploadDayRegistrationJob : IUploadJob<List<DayRegistration>>
    {
        private IBackendService _backendService;

        private IStorageFactory _storageFactory;
        /// <summary>
        /// Obtained once in the constructor and shared by Process and PostProcess, so both work on
        /// the same list store.
        /// </summary>
        private readonly IStore<List<DayRegistration>> _dayRegistrationStore;
        private readonly IAppLog _appLog;
        public string Subject => "UploadDayRegistration";

        public string Topic { get; set; }

        public UploadDayRegistrationJob(IBackendService backendService, IStorageFactory storageFactory, IAppLog appLog, string topic)
        {
            _backendService = backendService;
            _storageFactory = storageFactory;
            this._dayRegistrationStore = _storageFactory.GetListStore<DayRegistration>(false);
            Topic = topic;
            this._appLog = appLog;
        }

        public async Task<List<DayRegistration>> Process(string arguments)
        {
            var itemStore = await _storageFactory.GetItemStore<AppState>(true).Load();
            var token = itemStore.LastKnownLoginState.AuthenticationToken;

            var registrations = await _dayRegistrationStore.Load();
            // Registrations with no EndRegistration are still open and are skipped, since the
            // upload needs an end time.
            var toUpload = registrations.Where(r => !r.IsSynced && r.EndRegistration.HasValue);

            foreach (var reg in toUpload)
            {
                // If an upload throws, the loop stops there. Registrations uploaded before it are
                // already marked and updated; the rest stay unsynced.
                await _backendService.UploadDayRegistration(token, new StaffApp.Core.Services.Contract.DayRegistration()
                {
                    StartTime = reg.StartRegistration,
                    EndTime = reg.EndRegistration.Value,
                    BreakTime = reg.WorkPauseTotalTime

                });

                _appLog.LogEvent("SyncDayRegistration", "", default(DateTime?), false);
                reg.IsSynced = true;
                // StartRegistration is passed as the key that selects which stored entry to
                // update.
                await _dayRegistrationStore.Update(reg, r => r.StartRegistration);
            }

            // Returns the whole loaded list, including skipped open entries and entries just
            // marked synced.
            return registrations;
        }

        public async Task PostProcess(List<DayRegistration> registrations)
        {
            // Example: with 3 loaded entries of which 2 were uploaded, only the 1 unsynced entry
            // is passed to SaveChanges.
            registrations = registrations.Where(r => !r.IsSynced).ToList();
            await _dayRegistrationStore.SaveChanges(registrations);
        }

        /// <summary>
        /// Returns true for any exception, without inspecting it.
        /// </summary>
        public bool PostUploadFailed(Exception postDownloadException) => true;

        public bool UploadFailed(ApiException apiException) => true;
    }
}
