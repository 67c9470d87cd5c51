/*
 * Drives the startup screen that reports the progress of the blocking synchronization. On
 * appearing, it reads the stored job list, picks the most recently updated job on the
 * BlockingSynchronization topic, and shows its state or failure details. While the view model
 * lives, messages on that same topic update the same fields through Update, which also logs and
 * reports faults. Retry sends a new setup synchronization message once the app state has loaded.
 * The subscription made in the constructor stays active until OnDestroy removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using StaffApp.Core.Store;

using Infrastructure.Shared.Extensions;

using Microsoft.AppCenter.Crashes;

using Xamarin.Forms;
using Unity;

namespace StaffApp.Core.ViewModels
{
    public class InitViewModel : BasicViewModel
    {
        private readonly IStore<AppState> _appStateStore;
        private readonly IStore<List<JobDetail>> _jobsStore;

        public InitViewModel()
        {
            IStorageFactory storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _appStateStore = storageFactory.GetItemStore<AppState>();
            _jobsStore = storageFactory.GetListStore<JobDetail>();
            RetryInitializeCommand = new Command(OnRetryInitialize);
            ShowExceptionDetailsCommand = new Command(async () =>
            {
                if (Page != null)
                    await Page.DisplayAlert("Details", ExceptionDetails, "OK");
            });

            // Live messages for this topic reach Update until OnDestroy unsubscribes.
            MessagingCenter.Subscribe<SynchronizationMessage>(this, Topics.BlockingSynchronization, Update);
        }

        public ICommand RetryInitializeCommand { get; }
        public ICommand ShowExceptionDetailsCommand { get; }

        private bool isFaulted;
        /// <summary>
        /// The setter also notifies ShowActivityIndicator, because the spinner hides as soon as a
        /// fault is flagged.
        /// </summary>
        public bool IsFaulted
        {
            get
            {
                return isFaulted;
            }
            set
            {
                if (isFaulted == value)
                    return;
                isFaulted = value;
                OnPropertyChanged(nameof(ShowActivityIndicator));
                OnPropertyChanged(nameof(IsFaulted));
            }
        }

        private string connectionError;
        public string ConnectionError
        {
            get
            {
                return connectionError;
            }
            set
            {
                string newValue = value;
                if (String.Equals(connectionError, newValue, StringComparison.Ordinal))
                    return;
                connectionError = newValue;
                OnPropertyChanged(nameof(HasConnectionError));
                OnPropertyChanged(nameof(ConnectionError));
            }
        }

        private string progressMessage;
        public string ProgressMessage
        {
            get
            {
                return progressMessage;
            }
            set
            {
                if (String.Equals(progressMessage, value, StringComparison.Ordinal))
                    return;
                progressMessage = value;
                OnPropertyChanged(nameof(ProgressMessage));
            }
        }

        /// <summary>
        /// The spinner shows only while loading and no fault has been flagged.
        /// </summary>
        public bool ShowActivityIndicator => IsLoading && !IsFaulted;

        public bool HasConnectionError => !string.IsNullOrWhiteSpace(ConnectionError);
        private string exceptionDetails;
        public string ExceptionDetails
        {
            get
            {
                return exceptionDetails;
            }
            set
            {
                if (String.Equals(exceptionDetails, value, StringComparison.Ordinal))
                    return;
                exceptionDetails = value;
                OnPropertyChanged(nameof(ExceptionDetails));
            }
        }

        protected override Task OnAppearing()
        {
            IsLoading = true;
            // The stored jobs give the screen an initial state before any live message arrives;
            // when no job matches the topic, the fields are left as they are.
            _jobsStore.Load(jobs => 
            {
                var syncJob = jobs.Where(j => j.Topic == Topics.BlockingSynchronization).OrderByDescending(j => j.LastUpdate).FirstOrDefault();
                if (syncJob == null)
                {
                    return;
                }
                // The bound properties are set inside BeginInvokeOnMainThread, so the UI updates
                // happen on the main thread.
                Device.BeginInvokeOnMainThread(() => {
                    if (syncJob.State == JobState.Failed)
                    {
                        IsFaulted = true;
                        ConnectionError = Localizations[syncJob.Exception.GetTranslationKey()];
                        ExceptionDetails = SetExceptionDetails(syncJob.Exception);
                        IsLoading = false;
                    }
                    // The state label uses the localization key "<enum type name>_<value>". For
                    // example, JobState.Failed looks up "JobState_Failed".
                    ProgressMessage = Localizations[syncJob.Name] + " (" + Localizations[$"{syncJob.State.GetType().Name}_{syncJob.State}"] + ")...";
                });
            });
            return Task.CompletedTask;
        }

        protected override Task OnDisappearing()
        {
            IsLoading = false;
            return Task.CompletedTask;
        }

        private void OnRetryInitialize()
        {
            // The message is sent from inside the load callback, so the retry starts only after
            // the app state has loaded.
            _appStateStore.Load(appState =>
            {
                MessagingCenter.Send(new AppSetupSynchronizationMessage(), Topics.BlockingSynchronization);
            });
        }

        private void Update(SynchronizationMessage message)
        {
            if (message == null)
            {
                return;
            }

            // On a fault the indicator is hidden and the translated error and details are shown;
            // logging and crash reporting happen only when an exception is attached.
            if (message.State == SynchronizationState.Faulted)
            {
                IsFaulted = true;
                ConnectionError = Localizations[message.Exception.GetTranslationKey()];
                ExceptionDetails = SetExceptionDetails(message.Exception);
                if (message.Exception != null)
                {
                    Serilog.Log.Error(message.Exception, nameof(Update));
                    Crashes.TrackError(message.Exception);
                }
                IsLoading = false;
            }

            // The progress line is built the same way as in OnAppearing, but from the message
            // subject and the SynchronizationState value.
            ProgressMessage = Localizations[message.Subject] + " (" + Localizations[$"{message.State.GetType().Name}_{message.State}"] + ")...";
        }

        /// <summary>
        /// Walks the InnerException chain, appending each exception's ToString on its own line; a
        /// null exception gives an empty string.
        /// </summary>
        private string SetExceptionDetails(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }
            var builder = new StringBuilder();
            for(Exception e = ex; e != null; e = e.InnerException)
            {
                builder.AppendLine(e.ToString());
            }
            return builder.ToString();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<SynchronizationMessage>(this, Topics.BlockingSynchronization);
        }
    }
}
