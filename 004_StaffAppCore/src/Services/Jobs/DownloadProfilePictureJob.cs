/*
 * Marks the profile picture as present in both the login and last-day states without downloading
 * anything. Process returns an empty string at once, and PostProcess ignores it.
 */
using System.Threading.Tasks;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;

namespace StaffApp.Core.Services.Jobs
{
    internal class DownloadProfilePictureJob : AbstractAuthorizedDownLoadJob<string>
    {
        public DownloadProfilePictureJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic): base(backendService, storageFactory, topic)
        {
        }

        public override string Subject => "DownloadingProfilePicture";

        public override async Task PostProcess(string localLocalizations)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();
            // The state is saved only when either flag is still false; both flags are then set
            // together, so both end up true.
            if (!appState.LastKnownLoginState.HasProfilePicture || !appState.LastDayState.HasProfilePicture)
            {
                appState.LastDayState.HasProfilePicture = true;
                appState.LastKnownLoginState.HasProfilePicture = true;
                await appStateStore.SaveChanges(appState);
            }
        }

        public override Task<string> Process()
        {
            return Task.FromResult(string.Empty);
        }
    }
}
