using System.Threading.Tasks;
using StaffApp.Core.Handlers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Middleware;
using StaffApp.Core.Resolver;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Unity;
using Version = Infrastructure.Shared.Version.Version;

namespace StaffApp.Core
{
    public class UnityConfig
    {
        public static UnityContainer Container { get; private set; }

        public static async Task Initialize()
        {
            var storageFactory = Container.Resolve<IStorageFactory>();
            await storageFactory.Initialize();
            // Must run after storageFactory.Initialize, because it reads the stored Settings
            // through that factory.
            var settingUpStoreNeedsSetup = await AddSettingUpStoreWorkaround();

            await RegisterAppState(storageFactory);
            RegisterMessenger();

            if (settingUpStoreNeedsSetup)
            {
                AddBackSettingUpStore();
            }
        }
        
        public static void RegisterViewResolver(IViewResolver viewResolver)
        {
            Container.RegisterInstance(viewResolver);
            // The resolver is in the container before RegisterViews is called on it.
            viewResolver.RegisterViews();
        }

        public static void RegisterServices()
        {
            Container
                .RegisterSingleton<IJobSchedulerService, JobSchedulerService>()
                .RegisterSingleton<ILoggingService, LoggingService>();
        }

        public static void RegisterMessageHandlers()
        {
            // The results are discarded. Resolving them makes the container construct these
            // services and the two named handlers at this point.
            Container.Resolve<IAuthenticationService>();
            Container.Resolve<ILoggingService>();
            Container.Resolve<ISynchronizationService>();
            Container.Resolve<IMessageHandler<GoogleAnalyticsMessage>>(MessageHandlerName.GoogleAnalyticsEventTracker);
            Container.Resolve<IMessageHandler<AppCenterMessage>>(MessageHandlerName.AppCenterEventTracker);
        }

        // WORKAROUND: There seems to be a bug in Xamarin.Forms
        // When contained in a ContentView in xaml, the special ContentProperty tag is skipped
        // This needs to be redefined in the normal content property
        // This means that we unregister the SettingUpStore and inject it directly into the ConfigurationView
        private static async Task<bool> AddSettingUpStoreWorkaround()
        {
            Container.UnregisterSingleton<ISettingsStore>();
            var version = Container.Resolve<Infrastructure.Shared.Version.IAppVersionNumber>();
            Version.FromString(version.Get());
            var storageFactory = Container.Resolve<IStorageFactory>();
            var settingsItemStore = storageFactory.GetItemStore<Settings>();
            var settings = await settingsItemStore.Load();
            var settingUpStoreNeedsSetup = false;

            if (settings?.ApiKey?.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase) != true)
            {
                settingUpStoreNeedsSetup = true;

                var settingUpStore = new SettingsStore(settingsItemStore, new ValidateSettingsMiddleware());
                Container.RegisterInstance(settingUpStore);
            }

            return settingUpStoreNeedsSetup;
        }

        private static void AddBackSettingUpStore()
        {
            // Called only when the workaround registered its own store. The resolver's store then
            // takes its place.
            Container.UnregisterSingleton<ISettingsStore>();

            var settingUpStoreResolver = Container.Resolve<ISettingsStoreResolver>();
            var settingUpStore = settingUpStoreResolver.ResolveSettingsStore();
            Container.RegisterInstance(settingUpStore);
        }

        private static async Task RegisterAppState(IStorageFactory storageFactory)
        {
            Container
                .RegisterInstance(storageFactory)
                .RegisterInstance(storageFactory.GetItemStore<AppState>());
        }
#pragma warning disable 0612, 618
        private static void RegisterMessenger()
        {
            Container
                .RegisterSingleton<BaseController, BaseController>()
                .RegisterSingleton<MessagingCenter, MessagingCenter>();            
        }
#pragma warning restore 0612, 618
    }
}
