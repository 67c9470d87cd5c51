/*
 * Downloads products with the stored token, maps them to store products, saves them and sets
 * HasProducts in the last-day state. As in the product labels job, the flag is written only while
 * the last-day state has no resources yet. Whether it gets set therefore depends on whether the
 * resources job has already run against that state.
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
    public class DownloadProductsJob : AbstractAuthorizedDownLoadJob<List<Store.Product>>
    {
        public DownloadProductsJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic) : base(backendService, storageFactory, topic)
        {
        }

        public override string Subject => "Downloading_Products";

        public override async Task PostProcess(List<Store.Product> localProducts)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();
            if (!appState.LastDayState.HasResources)
            {
                appState.LastDayState.HasProducts = true;
                await appStateStore.SaveChanges(appState);
            }
        }

        public override async Task<List<Store.Product>> Process()
        {
            var appState = await _storageFactory.GetItemStore<AppState>().Load();
            // Unlike in the product labels and global configuration jobs, every API error here,
            // 404 included, propagates out of Process.
            var products = await _backendService.GetProducts(appState.LastKnownLoginState.AuthenticationToken);
            var localProducts = products.MapToStore().ToList();
            await _storageFactory.GetListStore<Store.Product>().SaveChanges(localProducts);
            return localProducts;
        }
    }
}
