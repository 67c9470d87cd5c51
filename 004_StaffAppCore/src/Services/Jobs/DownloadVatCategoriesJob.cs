/*
 * Fetches VAT categories from the backend with the authentication token kept in the stored app
 * state, maps them to store records and saves them to the local VAT category list store. The
 * post-processing step then may set a flag on the last-day state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using VatCategory = StaffApp.Core.Store.VatCategory;

namespace StaffApp.Core.Services.Jobs
{
    internal class DownloadVatCategoriesJob : AbstractAuthorizedDownLoadJob<List<VatCategory>>
    {
        public override string Subject => "Downloading_VatCategory";

        public DownloadVatCategoriesJob(IBackendService backendService, IStorageFactory storageFactory, string topic) : base(backendService, storageFactory, topic) { }

        public override async Task PostProcess(List<VatCategory> localLocalizations)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>(true);
            var state = await appStateStore.Load();

            // The VAT flag is set only while HasResources is false. When HasResources is already
            // true, the state is neither changed nor saved.
            if (!state.LastDayState.HasResources)
            {
                state.LastDayState.HasVATCategories = true;
                await appStateStore.SaveChanges(state);
            }
        }

        public override async Task<List<VatCategory>> Process()
        {
            var state = await _storageFactory.GetItemStore<AppState>(true).Load();
            var categories = await _backendService.GetVatCategories(state.LastKnownLoginState.AuthenticationToken);
            // The mapped list is saved and also returned, so the caller gets the same records that
            // were written locally.
            var localProducts = VatCategoryMapper.MapToStore(categories).ToList();
            await _storageFactory.GetListStore<VatCategory>(false).SaveChanges(localProducts);
            return localProducts;
        }
    }
}
