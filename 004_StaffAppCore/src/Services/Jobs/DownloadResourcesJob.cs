/*
 * Downloads resources with the stored token, saves them as a list and sets HasResources in the
 * last-day state the first time. Once this flag is true, the product and product-label jobs stop
 * setting their own last-day flags. The order in which these jobs run therefore decides which
 * flags get written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;

namespace StaffApp.Core.Services.Jobs
{
    internal class DownloadResourcesJob : AbstractAuthorizedDownLoadJob<List<Store.Resource>>
    {
        public DownloadResourcesJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic) : base(backendService, storageFactory, topic)
        {
        }

        public override string Subject => "Downloading_Resources";

        public override async Task PostProcess(List<Store.Resource> localResources)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();
            // The save is skipped when the flag is already set, so AppState is written only on the
            // first successful run for that state.
            if (!appState.LastDayState.HasResources)
            {
                appState.LastDayState.HasResources = true;
                await appStateStore.SaveChanges(appState);
            }
        }

        public override async Task<List<Store.Resource>> Process()
        {
            var appState = await _storageFactory.GetItemStore<AppState>().Load();
            var resources = await _backendService.GetResources(appState.LastKnownLoginState.AuthenticationToken);
            var localResources = resources.MapToStore().ToList();
            await _storageFactory.GetListStore<Store.Resource>().SaveChanges(localResources);
            return localResources;
        }
    }
}
