/*
 * Downloads the configuration rules with the stored token, merges them into the locally stored
 * rules and saves them. It then marks the initial configuration as present in AppState. Process
 * does the fetch, merge and save. PostProcess sets HasInitialConfig in the version, login and
 * last-day states and broadcasts the new AppState.
 */
using System;
using System.Threading.Tasks;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Services.Jobs
{
    public class DownloadConfigurationJob : AbstractAuthorizedDownLoadJob<ConfigurationRules>
    {
        public override string Subject => "Downloading_Configuration";

        public DownloadConfigurationJob(
            IBackendService backendService,
            IStorageFactory storageFactory,
            string topic): base (backendService, storageFactory, topic)
        {
        }

        /// <summary>
        /// All three state sections are set together; the base job's auth-failure path clears only
        /// the login one.
        /// </summary>
        public override async Task PostProcess(ConfigurationRules localLocalizations)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();

            appState.LastKnownVersionState.HasInitialConfig = true;
            appState.LastKnownLoginState.HasInitialConfig = true;
            appState.LastDayState.HasInitialConfig = true;

            await appStateStore.SaveChanges(appState);

            MessagingCenter.Instance.Send(new AppStateMessage {State = appState}, "AppState");
        }

        public override async Task<ConfigurationRules> Process()
        {
            var appState = await _storageFactory.GetItemStore<AppState>().Load();

            var remoteConfiguration = await _backendService.GetConfiguration(appState.LastKnownLoginState.AuthenticationToken);

            var configurationStore = _storageFactory.GetItemStore<ConfigurationRules>(false);
            var localConfiguration = await configurationStore.Load();
            // MapToStore receives the rules already loaded from the store, so the remote values
            // are mapped with the local rules as the starting point.
            localConfiguration = remoteConfiguration.MapToStore(localConfiguration);

            // For the Optimate product type, internal task registration is forced off after the
            // merge, so no server value can switch it on; the override is saved along with the
            // rest.
            if (appState.LastKnownLoginState.Token.ProductType == ProductTypeEnum.Optimate)
            {
                localConfiguration.HasRegisterInternalTasksEnabled = false;
            }
            
            await configurationStore.SaveChanges(localConfiguration);

            return localConfiguration;
        }
    }
}
