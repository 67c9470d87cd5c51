/*
 * Downloads all translations without a token, saves them and registers the texts for the current
 * language as an app-wide dictionary in the Unity container. Process fetches and stores every
 * language. PostProcess filters by AppState.Language, registers the lookup, sets HasLocalisations
 * and broadcasts the updated state. The job can always run because the backend call takes no
 * token, and both failure handlers simply return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.Extensions;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using Xamarin.Forms;
using Unity;
using Localization = StaffApp.Core.Store.Localization;

namespace StaffApp.Core.Services.Jobs
{
    public class DownloadLocalizationJob : IDownLoadJob<List<Store.Localization>>
    {
        private readonly IBackendService _backendService;
        private readonly IStorageFactory _storageFactory;

        public string Subject => "Downloading_Translations";

        public string Topic { get; set; }

        public bool CanExecute => true;

        public DownloadLocalizationJob(IBackendService backendService, IStorageFactory storageFactory, string topic)
        {
            _backendService = backendService;
            _storageFactory = storageFactory;
            Topic = topic;
        }

        public async Task<List<Store.Localization>> Process()
        {
            var localizations = await _backendService.GetLocalizations();
            var localLocalizations = localizations.MapToStore().ToList();
            await _storageFactory.GetListStore<Store.Localization>().SaveChanges(localLocalizations);
            return localLocalizations;
        }

        public async Task PostProcess(List<Store.Localization> localLocalizations)
        {
            var appStateStore = _storageFactory.GetItemStore<AppState>();
            var appState = await appStateStore.Load();
            // ToDictionary throws if two entries for the current language share a key, so keys
            // must be unique per language. If no entry matches the language, an empty dictionary
            // is registered.
            var localizationDictionary = localLocalizations
                .Where(item => item.Language == appState.Language)
                .ToDictionary(x => x.Key, x => x.LocalizedText);

            // Each run registers a new instance, so later resolves get the latest lookup. A
            // missing key resolves to the key prefixed with "??"; for example, "Save" gives
            // "??Save".
            UnityConfig.Container.RegisterInstance(
                new DefaultValueDictionary<string, string>(
                    localizationDictionary,
                    key => "??" + key));

            // Without a stored token the configuration and feedback jobs report CanExecute false,
            // so their version-state flags are set here instead.
            if (string.IsNullOrWhiteSpace(appState.LastKnownLoginState.AuthenticationToken))
            {
                appState.LastKnownVersionState.HasInitialConfig = true;
                appState.LastKnownVersionState.HasInitialFeedbackItems = true;
            }

            appState.LastKnownVersionState.HasLocalisations = true;

            await appStateStore.SaveChanges(appState);

            MessagingCenter.Instance.Send(new AppStateMessage {State = appState}, "AppState");
        }

        public bool DownloadFailed(Refit.ApiException apiException)
        {
            return true;
        }

        public bool PostDownloadFailed(Exception postDownloadException)
        {
            return true;
        }
    }
}
