/*
 * Downloads the planning with the stored token, saves it, logs the update and announces the sync
 * through a "PLANNING_SYNCED" notification. Unlike the other authorized jobs, its PostProcess does
 * not touch AppState. On an API failure other than 401 or 403 it first sends a "NO_CONNECTION"
 * notification. It then defers to the base handler, which resets the login state for 401 and 403.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using Refit;
using Xamarin.Forms;

namespace StaffApp.Core.Services.Jobs
{
    public class DownloadPlanningsJob : AbstractAuthorizedDownLoadJob<List<Store.Planning>>
    {
        private IAppLog _appLog;

      public override string Subject => "Downloading_Planning";

        public DownloadPlanningsJob(IBackendService backendService, IStorageFactory storageFactory, string topic, IAppLog applLog) : base(
            backendService, storageFactory, topic)
        {
            _appLog = applLog;
        }

        public override async Task<List<Store.Planning>> Process()
        {
            var appState = await _storageFactory.GetItemStore<AppState>().Load();
            var planning = await _backendService.GetPlanning(appState.LastKnownLoginState.AuthenticationToken);
            var localPlannings = planning.MapToStore().ToList();
            await _storageFactory.GetListStore<Store.Planning>().SaveChanges(localPlannings);
            Log.Verbose("Planning has been downloaded");
            _appLog.LogEvent("PlanningUpdateFromServer");
            return localPlannings;
        }

        /// <summary>
        /// The downloaded list is not used here; only the notification is sent.
        /// </summary>
        public override async Task PostProcess(List<Store.Planning> localPlannings)
        {
            MessagingCenter.Instance.Send(new SimpleNotificationMessage("PLANNING_SYNCED"), "Notifications");
        }

        /// <summary>
        /// 401 and 403 are excluded, so those cases get only the base job's logout handling and no
        /// connection notice. The base result is returned for every status.
        /// </summary>
        public override bool DownloadFailed(ApiException apiException)
        {
            if (apiException.StatusCode != System.Net.HttpStatusCode.Unauthorized &&
                apiException.StatusCode != System.Net.HttpStatusCode.Forbidden)
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
            }

            return base.DownloadFailed(apiException);
        }
    }
}
