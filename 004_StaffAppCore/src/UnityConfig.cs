/*
 * Builds the dependency container from scratch. Initialize replaces Container with a new
 * UnityContainer, dropping earlier registrations, and maps each service interface to its
 * implementation with a chosen lifetime. Storage is set up per entity type: each list or
 * single-item entity gets its own SafeListStore or SafeStore singleton. Job details, AppState and
 * configuration rules also get cached store singletons. Backend calls go through Refit-generated
 * clients for Api.Url, and connectivity comes from the plugin's current instance.
 */
using System;
using Unity;
using Unity.Lifetime;
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;
using StaffApp.Core.Helpers;
using Plugin.Connectivity;
using Refit;
using StaffApp.Core.Store.FileSystem;
using StaffApp.Core.Helpers.Managers;
using Localization = StaffApp.Core.Store.Localization;
using GlobalConfiguration = StaffApp.Core.Store.GlobalConfiguration;
using FeedbackItem = StaffApp.Core.Store.FeedbackItem;
using Planning = StaffApp.Core.Store.Planning;
using DayRegistration = StaffApp.Core.Store.DayRegistration;
using HrDocument = StaffApp.Core.Store.HrDocument;
using HrRequest = StaffApp.Core.Store.HrRequest;
using Resource = StaffApp.Core.Store.Resource;
using VatCategory = StaffApp.Core.Store.VatCategory;
using Product = StaffApp.Core.Store.Product;
using ProductLabel = StaffApp.Core.Store.ProductLabel;
using IBackendService = StaffApp.Core.Services.IBackendService;
using IActionService = StaffApp.Core.Services.IActionService;

namespace StaffApp.Core
{
    public class UnityConfig
    {
        public static UnityContainer Container { get; set; } = new UnityContainer();

        public static void Initialize()
        {
            // Assigning a new container here drops the instance from the property initializer and
            // everything registered on it earlier.
            Container = new UnityContainer();

            //Dependency injection configuration

            Container.RegisterType<IStorageFactory, StorageFactory>(new SingletonLifetimeManager());
            // Transient lifetime gives a new JobProcessingService on every resolve. The
            // SingletonLifetimeManager registrations each share one instance instead.
            Container.RegisterType<IJobProcessingService, JobProcessingService>(new TransientLifetimeManager());

            // Whenever the container needs an instance, the factory builds a Refit client from the
            // IBackendService interface with Api.Url as the base address.
            Container.RegisterFactory<IBackendService>(
                container => RestService.For<IBackendService>(Api.Url)
            );

            // Same pattern for IActionService, on the same base address.
            Container.RegisterFactory<IActionService>(
                container => RestService.For<IActionService>(Api.Url)
            );

            // ContainerControlledLifetimeManager keeps one instance for as long as this container
            // lives.
            Container.RegisterType<IJobProcessFactory, JobProcessFactory>(new ContainerControlledLifetimeManager());

            // A Func is registered, so consumers create a SimpleAES only when they call it, and
            // each call creates a new one.
            Container.RegisterInstance(new Func<SimpleAES>(() => new SimpleAES("<ENCRYPTION_KEY>"))); // lazy initialization
            Container.RegisterType<IOnlineActionService, OnlineActionService>(new TransientLifetimeManager());
            Container.RegisterType<INotificationMessageFactory, NotificationMessageFactory>(new TransientLifetimeManager());

            Container.RegisterType<IJobSchedulerService, JobSchedulerService>(new SingletonLifetimeManager());
            Container.RegisterType<INavigationManager, NavigationManager>(new TransientLifetimeManager());
            Container.RegisterType<IDistanceCalculator, DistanceCalculator>(new ContainerControlledLifetimeManager());
            
            Container.RegisterType<ILocationManager, GeolocationManager>(new SingletonLifetimeManager());

            Container.RegisterType<IAppLog, AppLog>(new SingletonLifetimeManager());
            Container.RegisterType<IPopupBlockUIHandler, PopupBlockUIHandler>(new SingletonLifetimeManager());

            Container.RegisterType<ISafeFileSystem, SafeFileSystem>(new SingletonLifetimeManager());

            Container.RegisterType<IStoreFileHandler, StoreFileHandler>(new SingletonLifetimeManager());

            Container.RegisterType<IFileIntegrityHelper, FileIntegrityHelper>(new SingletonLifetimeManager());

            // Each entity list type gets its own SafeListStore singleton, so every consumer of a
            // given list type shares one store instance.
            Container.RegisterType<IStore<System.Collections.Generic.List<JobDetail>>, SafeListStore<JobDetail>>(
                new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<ExecutionRegistration>>,
                SafeListStore<ExecutionRegistration>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<Localization>>, SafeListStore<Localization>>(
               new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<GlobalConfiguration>>,
                SafeListStore<GlobalConfiguration>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<FeedbackItem>>,
                SafeListStore<FeedbackItem>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<Planning>>,
                SafeListStore<Planning>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<DayRegistration>>,
                SafeListStore<DayRegistration>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<HrDocument>>,
                SafeListStore<HrDocument>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<HrRequest>>,
                SafeListStore<HrRequest>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<Resource>>,
                SafeListStore<Resource>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<VatCategory>>,
                SafeListStore<VatCategory>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<Product>>,
                SafeListStore<Product>>(new SingletonLifetimeManager());

            Container.RegisterType<IStore<System.Collections.Generic.List<ProductLabel>>,
                SafeListStore<ProductLabel>>(new SingletonLifetimeManager());

            // Entities stored as a single object use SafeStore rather than SafeListStore.
            Container.RegisterType<IStore<AppState>, SafeStore<AppState>>(new SingletonLifetimeManager());
            Container.RegisterType<IStore<ConfigurationRules>, SafeStore<ConfigurationRules>>(
                new SingletonLifetimeManager());

            // Cached stores exist only for job details, AppState and configuration rules. They are
            // separate registrations from the SafeStore and SafeListStore entries above.
            Container.RegisterType<ICachedStore<System.Collections.Generic.List<JobDetail>>, CachedListStore<JobDetail>>(
                new SingletonLifetimeManager());
            Container.RegisterType<ICachedStore<AppState>, CachedItemStore<AppState>>(new SingletonLifetimeManager());
            Container.RegisterType<ICachedStore<ConfigurationRules>, CachedItemStore<ConfigurationRules>>
                (new SingletonLifetimeManager());

            // The plugin's current connectivity object is registered as an instance so it can be
            // resolved like the other services.
            Container.RegisterInstance(CrossConnectivity.Current, new SingletonLifetimeManager());
        }
    }
}
