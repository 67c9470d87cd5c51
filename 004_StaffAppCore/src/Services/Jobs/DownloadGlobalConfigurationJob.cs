/*
 * Downloads the global configuration entries with the stored token, saves them as a list and marks
 * the initial global configuration as present in AppState. A 404 from the backend counts as having
 * no global configuration: Process returns an empty list without touching the store. PostProcess
 * still sets HasInitialGlobalConfig in the version, login and last-day states, so the flags are
 * set in that case too.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Refit;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using Xamarin.Forms;
using GlobalConfiguration = StaffApp.Core.Services.Mappers.GlobalConfiguration;

namespace StaffApp.Core.Services.Jobs
{
    internal class DownloadGlobalConfigurationJob : AbstractAuthorizedDownLoadJob<List<Store.GlobalConfiguration>>
    {
        public DownloadGlobalConfigurationJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic) : base(backendService, storageFactory, topic)
        {
        }

        public override string Subject => "Downloading_Global_Configuration";

        public override async Task PostProcess(List<Store.GlobalConfiguration> items)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();

            appState.LastKnownVersionState.HasInitialGlobalConfig = true;
            appState.LastKnownLoginState.HasInitialGlobalConfig = true;
            appState.LastDayState.HasInitialGlobalConfig = true;

            await appStateStore.SaveChanges(appState);

            MessagingCenter.Instance.Send(new AppStateMessage {State = appState}, "AppState");
        }

        public override async Task<List<Store.GlobalConfiguration>> Process()
        {
            try
            {
                var appState = await _storageFactory.GetItemStore<AppState>().Load();
                var remoteConfiguration =
                    await _backendService.GetGlobalConfiguration(appState.LastKnownLoginState.AuthenticationToken);

                var configurationStore = _storageFactory.GetListStore<Store.GlobalConfiguration>();
                var localConfiguration = remoteConfiguration.MapToStore().ToList();
                await configurationStore.SaveChanges(localConfiguration);

                return localConfiguration;
            }
            catch (ApiException exception)
            {
                // Only NotFound is absorbed; nothing is saved then, so earlier stored entries
                // stay. Any other API error is rethrown with its original stack.
                if (exception.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return new List<Store.GlobalConfiguration>();
                }

                throw;
            }
        }
    }
}
