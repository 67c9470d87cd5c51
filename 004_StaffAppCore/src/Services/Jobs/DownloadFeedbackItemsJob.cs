/*
 * Downloads the feedback items with the stored token, maps them to store items, saves the list and
 * marks the initial feedback items as present. Process returns the mapped list to PostProcess.
 * PostProcess ignores the list's content; it only sets HasInitialFeedbackItems in the version,
 * login and last-day states before broadcasting AppState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Services.Jobs
{
    public class DownloadFeedbackItemsJob : AbstractAuthorizedDownLoadJob<List<FeedbackItem>>
    {
        public override string Subject => "Downloading_Feedback_Items";

        public DownloadFeedbackItemsJob(IBackendService backendService, IStorageFactory storageFactory, string topic) : base(backendService, storageFactory, topic)
        {
        }
        
        public override async Task PostProcess(List<FeedbackItem> localFeedbackItems)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();

            appState.LastKnownVersionState.HasInitialFeedbackItems = true;
            appState.LastKnownLoginState.HasInitialFeedbackItems = true;
            appState.LastDayState.HasInitialFeedbackItems = true;

            await appStateStore.SaveChanges(appState);

            MessagingCenter.Instance.Send(new AppStateMessage {State = appState}, "AppState");
        }

        public override async Task<List<FeedbackItem>> Process()
        {
            var appState = await _storageFactory.GetItemStore<AppState>().Load();
            var feedbackItems = await _backendService.GetFeedbackItems(appState.LastKnownLoginState.AuthenticationToken);
            // ToList runs the lazy mapping once, so the same objects are saved and returned.
            var localFeedbackItems = feedbackItems.MapToStore().ToList();
            await _storageFactory.GetListStore<FeedbackItem>().SaveChanges(localFeedbackItems);
            return localFeedbackItems;
        }
    }
}
