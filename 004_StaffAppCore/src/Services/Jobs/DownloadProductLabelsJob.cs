/*
 * Downloads product labels with the stored token, saves them as a list and records in the last-day
 * state that product labels are present. A 404 is treated as having no labels: an empty list is
 * mapped, saved and returned. The flag is written only while the last-day state has no resources
 * yet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Refit;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;

namespace StaffApp.Core.Services.Jobs
{
    public class DownloadProductLabelsJob : AbstractAuthorizedDownLoadJob<List<Store.ProductLabel>>
    {
        public DownloadProductLabelsJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic) : base(backendService, storageFactory, topic)
        {
        }

        public override string Subject => "Downloading_ProductLabels";

        public override async Task PostProcess(List<Store.ProductLabel> localProductLabels)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();
            // If the resources job has already set HasResources, HasProductLabels is left
            // unchanged and nothing is saved.
            if (!appState.LastDayState.HasResources)
            {
                appState.LastDayState.HasProductLabels = true;
                await appStateStore.SaveChanges(appState);
            }
        }

        public override async Task<List<Store.ProductLabel>> Process()
        {
            var appState = await _storageFactory.GetItemStore<AppState>().Load();
            var productLabels = await GetProductLabels(appState);
            var localProductLabels = productLabels.MapToStore().ToList();
            await _storageFactory.GetListStore<Store.ProductLabel>().SaveChanges(localProductLabels);
            return localProductLabels;
        }

        /// <summary>
        /// Wraps the backend call so that NotFound becomes an empty sequence. Other API errors
        /// propagate, and the list is then neither saved nor returned.
        /// </summary>
        private async Task<IEnumerable<Services.Contract.ProductLabel>> GetProductLabels(AppState appState)
        {
            try
            {
                return await _backendService.GetProductLabels(appState.LastKnownLoginState.AuthenticationToken);
            }
            catch (ApiException exception)
            {
                if (exception.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return new List<Services.Contract.ProductLabel>();
                }

                throw;
            }
        }
    }
}
