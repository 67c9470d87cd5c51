/*
 * Drives app startup and the app lifecycle. OnStart starts AppCenter, resolves the job scheduler
 * and loads the stored AppState. Initialize then runs state migration, localization loading,
 * service start-up messages and view selection, in that order. Sleep and resume are passed to the
 * background job service as messages, and resume publishes a freshly loaded AppState on the
 * AppState channel. Unhandled exceptions in the AppDomain are reported to AppCenter Crashes with a
 * stored error log attached. Every service comes from the static UnityConfig.Container, so it has
 * to be configured before OnStart resolves from it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using StaffApp.Core.Messaging;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Infrastructure.Shared.Extensions;
using Syncfusion.Licensing;
using Unity;
using Infrastructure.Shared.Version;
using MessagingCenter = Xamarin.Forms.MessagingCenter;

namespace StaffApp.Core
{
    public partial class App : Application
    {
        /// <summary>
        /// Created once in the constructor and handed to Initialize, which asks it for the first
        /// view.
        /// </summary>
        private readonly ViewOrchestrator _viewOrchestrator;
        /// <summary>
        /// Set in OnStart. OnResume uses it without a null check, so it relies on OnStart having
        /// run first.
        /// </summary>
        private IJobSchedulerService _jobScheduler;

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            Log.Verbose("Application: Start");

            Log.Verbose("Application: Wiring up unhandled exceptions");
            // Attached before InitializeComponent, so unhandled exceptions from the rest of
            // startup already reach OnUnhandledException.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            Log.Verbose("Application: InitializeComponent");
            InitializeComponent();
            
            _viewOrchestrator = new ViewOrchestrator(this);
        }

        /// <summary>
        /// Handles the Unhandled Exception event as it happens so we can tell AppCenter
        /// </summary>
        /// <param name="sender">Where the event came from</param>
        /// <param name="args">The unhandled exception arguments</param>
        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is typed as object, so the as cast leaves e null when something
            // other than an Exception was thrown.
            var e = args.ExceptionObject as Exception;
            // IsTerminating is stored as the text True or False and tells whether the runtime is
            // about to shut down.
            var properties = new Dictionary<string, string> {{"IsTerminating", args.IsTerminating.ToString()}};
            Crashes.TrackError(e, properties, StoreFileHandler.GetErrorAttachmentLog());
        }
        
        protected override void OnStart()
        {
            Log.Verbose("Application: Setting up AppCenter");
            // Started first in OnStart so analytics and crash tracking are active for the rest of
            // startup.
            AppCenter.Start("ios=YOUR-IOS-APP-SECRET;android=YOUR-ANDROID-APP-SECRET", typeof(Analytics), typeof(Crashes));

            Log.Verbose("Application: Getting AppState ItemStore from Storage");
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            var appStateItemStore = storageFactory.GetItemStore<AppState>(true);

            Log.Verbose("Application: Initializing Job Scheduler");
            _jobScheduler = UnityConfig.Container.Resolve<IJobSchedulerService>();
            // Listeners are bound here and bound again in OnResume.
            _jobScheduler.RebindEventListeners();
            
            Log.Verbose("Application: Initializing AppState");
            // Load hands the stored AppState, which may be null, to the callback. Initialize is
            // async void, so nothing here waits for initialization to finish.
            appStateItemStore.Load(appState => { Initialize(appState, appStateItemStore, _viewOrchestrator); });
        }

        protected override void OnSleep()
        {
            Log.Verbose("Application: Initialize: Sending message to sleep the JobService");
            // Background work is paused through a MessagingCenter message on the
            // BackgroundSynchronization channel rather than by calling the scheduler directly.
            MessagingCenter.Instance.Send(new SleepJobServiceMessage(), "BackgroundSynchronization");
        }

        protected override void OnResume()
        {
            Log.Verbose("Application: Rebind eventlisteners Job Scheduler");
            _jobScheduler.RebindEventListeners();

            Log.Verbose("Application: Initialize: Sending message to resume the JobService");
            // Mirrors OnSleep: the same channel carries the wake-up message.
            MessagingCenter.Instance.Send(new WakeJobSchedulingMessage(), "BackgroundSynchronization"); 

            Log.Verbose("Application: Refreshing AppState from Storage");
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            var appStateItemStore = storageFactory.GetItemStore<AppState>(true);
            appStateItemStore.Load(appState =>
            {
                // The reloaded state is published on the AppState channel, where
                // ViewOrchestrator.UpdateState passes it to Next so the shown view can follow
                // changes made while the app was away.
                MessagingCenter.Instance.Send(new AppStateMessage { State = appState }, "AppState");
            });
        }

        /// <summary>
        /// Initializing the App and handles all the different paths for the user to take
        /// </summary>
        /// <param name="appState">App state which might be null</param>
        /// <param name="appStateStore">The store needed to save the app state</param>
        /// <param name="viewOrchestrator">The view to choose and display</param>
        private static async void Initialize(AppState appState, IStore<AppState> appStateStore, ViewOrchestrator viewOrchestrator)
        {
            Log.Verbose("Application: Initialize: AppState");
            // The steps below all use the AppState returned here, which is not null because a
            // missing state is created and saved first.
            appState = await InitializeAppState(appState, appStateStore);

            Log.Verbose("Application: Initialize: Localizations");
            // Awaited before the view is chosen, so the localization dictionary is already
            // registered when the first page is built.
            await InitializeLocalizations(appState);

            Log.Verbose("Application: Initialize: Services");
            InitializeServices(appState);

            Log.Verbose("Application: Initialize: Orchestrator");
            // Runs last, once state, strings and start-up messages are in place.
            viewOrchestrator.Next(appState);
        }

        /// <summary>
        /// Initializes App State
        /// </summary>
        private static async Task<AppState> InitializeAppState(AppState appState, IStore<AppState> appStateStore)
        {
            // Get version number directly from the implementation since that is expected to always work
            var appVersionNumber = UnityConfig.Container.Resolve<IAppVersionNumber>();
            // If this returns null, the method waits one second and reads once more. A second null
            // is kept and used as the version.
            var currentVersion = appVersionNumber.Get();
            Log.Verbose("Application: Version={CurrentVersion}", currentVersion);

            // Sometimes iOS can be too optimistent, so delay and try once more.
            if (currentVersion == null)
            {
                await Task.Delay(1000);
                currentVersion = appVersionNumber.Get();
                Log.Verbose("Application: Version={CurrentVersion}", currentVersion);
            }

            Log.Verbose("Application: Initialize: AppState={appState}", appState);
            // Only one branch runs per start: a new state, a version change, or the first start on
            // a new day. A version change therefore does not also trigger the first-use-of-day
            // update.
            if (appState == null)
            {
                appState = AppState.CreateNew(currentVersion);
                // Saved right away so the next start finds a stored state and skips this branch.
                await appStateStore.SaveChanges(appState);

                Log.Verbose("Application: Initialize: Create new AppState={appState}", appState);
            }
            else if (appState.Version != currentVersion)
            {
                appState.UpdateForNewVersion(currentVersion);
                await appStateStore.SaveChanges(appState);
            }
            else if (DateTime.UtcNow.Date - appState.LastAppStart.Date > TimeSpan.Zero)
            {
                // Only the date parts are compared. A LastAppStart at 23:59 and a current time of
                // 00:01 the next day give a one-day difference and land here. A LastAppStart later
                // than today gives a negative difference and does not.
                appState.UpdateForFirstUseOfDay();
                await appStateStore.SaveChanges(appState);
            }

            return appState;
        }
        
        /// <summary>
        /// Initializes localization strings for the App
        /// </summary>
        private static async Task InitializeLocalizations(AppState appState)
        {
            // Loads whatever is stored. If the list is empty, the built-in basic list below is
            // used instead.
            var localizationItemStore = UnityConfig.Container.Resolve<IStorageFactory>().GetListStore<Localization>(false);
            var localizations = await localizationItemStore.Load();
            Log.Verbose("Application: Initialize: Setup localization dictionary");

            if (localizations.Any() == false)
            {
                localizations = Localization.GetBasicList();
            }

            // Only entries in the AppState language are kept. ToDictionary throws if that language
            // has two entries with the same key.
            var localizationDictionary = localizations
                .Where(item => item.Language == appState.Language)
                .ToDictionary(x => x.Key, x => x.LocalizedText);

            // Registered as an instance so later resolutions get this dictionary. The supplied
            // lambda turns a key such as Title into ??Title.
            UnityConfig.Container.RegisterInstance(
                new DefaultValueDictionary<string, string>(localizationDictionary, key => "??" + key));
        }

        /// <summary>
        /// Initializes services if needed
        /// </summary>
        private static void InitializeServices(AppState appState)
        {
            // There are three outcomes. If setup is not finished, a blocking setup synchronization
            // is requested. If setup and login are both finished, the job service starts and the
            // ApplicationStartedSync job is queued. If setup is finished without login, nothing is
            // sent.
            if (appState.IsInitFinished() == false)
            {
                Log.Verbose("Application: Initialize: Sending message to start AppSetupSynchronization in background");
                MessagingCenter.Instance.Send(new AppSetupSynchronizationMessage(), "BlockingSynchronization");
            }
            else
            {
                if (appState.IsLogInFinished())
                {
                    Log.Verbose("Application: Initialize: Sending message to start tje JobService in background");
                    MessagingCenter.Instance.Send(new StartJobServiceMessage(), "BackgroundSynchronization");
                    // Sent after StartJobServiceMessage on the same channel, so the start request
                    // comes before the job request.
                    MessagingCenter.Instance.Send(new JobMessage("ApplicationStartedSync"), "BackgroundSynchronization");
                }
            }
        }
    }
}
