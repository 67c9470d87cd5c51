/*
 * Turns scheduling requests that arrive on the "BackgroundSynchronization" message channel into
 * stored background job registrations, then asks the job service to start. The constructor
 * subscribes to connectivity changes at once. The connectivity handler does nothing until
 * Initialize or RebindEventListeners sets the initialized flag, and those two methods are also
 * what subscribe ScheduleJobs to JobMessage. When the connection comes back it broadcasts a
 * notification and a wake message; when it drops it sends only a notification. Dispose detaches
 * the connectivity handler and disposes the connectivity object.
 */
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
	public class JobSchedulerService : IJobSchedulerService, IDisposable
    {
        /// <summary>
        /// Both the connectivity handler and RebindEventListeners read this flag. Initialize and
        /// RebindEventListeners set it, and nothing in this class resets it.
        /// </summary>
        private bool _isInitialized;
		private readonly IStore<AppState> _appStateStore;
        private readonly IStore<List<JobDetail>> _jobDetailStore;
		private readonly IConnectivity _connectivity;
		private readonly IAppLog _appLog;

		public JobSchedulerService(IStorageFactory storageFactory, IConnectivity connectivity, IAppLog appLog)
		{
            _appStateStore = storageFactory.GetItemStore<AppState>();
            _jobDetailStore = storageFactory.GetListStore<JobDetail>();
            _appLog = appLog;

            _connectivity = connectivity;
			_isInitialized = false;

            // The handler is attached before initialization, so events can arrive early; the flag
            // check in the handler makes them no-ops.
            _connectivity.ConnectivityChanged += ConnectivityOnConnectivityChanged;
        }
        
        private void ConnectivityOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Connectivity events seen before initialization produce no notifications, wake
            // messages or log entries.
            if (!_isInitialized) return;
            
            if (e.IsConnected)
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("CONNECTION_RESTORED") { IsConnected = true}, "Notifications");
	            // Only a restored connection wakes job scheduling, so jobs queued while offline
	            // can be picked up again.
	            MessagingCenter.Instance.Send(new WakeJobSchedulingMessage(), "BackgroundSynchronization");
	            Log.Verbose("Connected");
				_appLog.LogEvent("InternetConnected", "");
			}
            else
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("CONNECTION_LOST") { IsConnected = false}, "Notifications");
                Log.Verbose("ConnectionLost");
                _appLog.LogEvent("InternetConnectionLost", "");
			}
        }
        public void Initialize()
        {
            // Only the first call does anything. Later calls return without touching the
            // subscription.
            if (_isInitialized) return;
            _isInitialized = true;


            // Removing any existing subscription first keeps this instance subscribed to
            // JobMessage at most once on this channel.
            MessagingCenter.Instance.Unsubscribe<JobMessage>(this, "BackgroundSynchronization");
            MessagingCenter.Instance.Subscribe<JobMessage>(this, "BackgroundSynchronization", ScheduleJobs);
        }

        /// <summary>
        /// Unlike Initialize, this always subscribes again. It unsubscribes first only when the
        /// flag is already set, and it marks the service initialized either way.
        /// </summary>
        public void RebindEventListeners()
        {
            if (_isInitialized)
		        MessagingCenter.Instance.Unsubscribe<JobMessage>(this, "BackgroundSynchronization");

            MessagingCenter.Instance.Subscribe<JobMessage>(this, "BackgroundSynchronization", ScheduleJobs);

            _isInitialized = true;
        }

		/// <summary>
		/// Loads the app state. For "ApplicationStartedSync" it queues a set of downloads. For any
		/// other name it registers that job with its arguments. In both cases it then signals the
		/// job service.
		/// </summary>
		private async void ScheduleJobs(JobMessage msg)
		{
		    if (msg == null) return;
			var appState = await _appStateStore.Load();

            if (msg.JobName == "ApplicationStartedSync")
			{
                // When offline, startup sync returns before registering anything and before
                // StartJobServiceMessage, so no job service start is requested.
                if (!_connectivity.IsConnected) return;

				// Configuration, global configuration and planning downloads are always queued.
				// The others are queued only when LastDayState says their data is missing; for
				// example, if only HasProducts is true, every download except ProductsDownload is
				// registered.
				await JobRegistration.CreateBackground(_jobDetailStore, "ConfigurationDownload", "BackgroundSynchronization");
				await JobRegistration.CreateBackground(_jobDetailStore, "GlobalConfigurationDownload", "BackgroundSynchronization");

				if (!appState.LastDayState.HasInitialFeedbackItems)
					await JobRegistration.CreateBackground(_jobDetailStore, "FeedbackItemsDownload", "BackgroundSynchronization");
				if (!appState.LastDayState.HasProfilePicture)
					await JobRegistration.CreateBackground(_jobDetailStore, "ProfilePictureDownload", "BackgroundSynchronization");

				await JobRegistration.CreateBackground(_jobDetailStore, "PlanningDownload", "BackgroundSynchronization");

				if (!appState.LastDayState.HasResources)
					await JobRegistration.CreateBackground(_jobDetailStore, "ResourcesDownload", "BackgroundSynchronization");
				if(!appState.LastDayState.HasProducts)
					await JobRegistration.CreateBackground(_jobDetailStore, "ProductsDownload", "BackgroundSynchronization");
				if (!appState.LastDayState.HasProductLabels)
					await JobRegistration.CreateBackground(_jobDetailStore, "ProductLabelsDownload", "BackgroundSynchronization");
				if (!appState.LastDayState.HasVATCategories)
					await JobRegistration.CreateBackground(_jobDetailStore, "VATCategoriesDownload", "BackgroundSynchronization");
			}
			else
			{
                // Any job name other than startup sync is registered as given, together with its
                // arguments.
                await JobRegistration.CreateBackground(_jobDetailStore, msg.JobName, msg.Arguments, "BackgroundSynchronization");
			}

			// Registrations are awaited before this message is sent, so the job service starts
			// after they are stored.
			MessagingCenter.Instance.Send(new StartJobServiceMessage(), "BackgroundSynchronization");
		}

        public void Dispose()
        {
            // With no connectivity object there is nothing to detach or dispose.
            if (_connectivity == null) return;
            
            _connectivity.ConnectivityChanged -= ConnectivityOnConnectivityChanged;
            _connectivity?.Dispose();
        }
    }
}
