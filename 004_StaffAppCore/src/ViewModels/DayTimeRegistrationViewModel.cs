/*
 * Tracks one workday registration. Initialize picks today's open DayRegistration from a local list
 * store, and the start, pause, resume and stop commands change it through TimeRegistrationManager
 * and save it back to the store. The manager is built with this instance as its IMustRegisterTime,
 * and UpdateTimeRegistration only raises a change for TimeManager so the view reads it again.
 * Stopping asks for confirmation through the parent, stamps the end time, asks background
 * synchronization to upload day registrations and then reloads. The parent also supplies the
 * localized texts.
 */
using Infrastructure.Shared.Extensions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class DayTimeRegistrationViewModel : NotifyPropertyChangedBase, IMustRegisterTime
    {
        private readonly IStore<List<DayRegistration>> _dayRegistrationStore;
        private readonly IAppLog _appLog;
        /// <summary>
        /// Used for the stop confirmation dialog and as the source of Localizations, so it has to
        /// be non-null.
        /// </summary>
        private readonly BasicNavigationViewModel _parent;

        public ITimeRegistrationManager TimeManager { get; }

        public ICommand StartRegistrationCommand { get; }

        private bool startRegistrationButtonIsEnabled;
        public bool StartRegistrationButtonIsEnabled
        {
            get => startRegistrationButtonIsEnabled;
            set
            {
                if (startRegistrationButtonIsEnabled == value)
                {
                    return;
                }

                startRegistrationButtonIsEnabled = value;
                OnPropertyChanged(nameof(StartRegistrationButtonIsEnabled));
            }
        }

        public ICommand StopRegistrationCommand { get; }

        private bool stopRegistrationButtonIsEnabled;
        public bool StopRegistrationButtonIsEnabled
        {
            get => stopRegistrationButtonIsEnabled;
            set
            {
                if (stopRegistrationButtonIsEnabled == value)
                {
                    return;
                }

                stopRegistrationButtonIsEnabled = value;
                OnPropertyChanged(nameof(StopRegistrationButtonIsEnabled));
            }
        }

        public ICommand PauseRegistrationCommand { get; }

        public ICommand ResumeRegistrationCommand { get; }

        private DayRegistration dayTimeModel;
        /// <summary>
        /// Replacing the model raises changes for the four time properties, since their getters
        /// read through it; changes to fields of the same instance raise nothing here.
        /// </summary>
        private DayRegistration DayTimeModel
        {
            get => dayTimeModel;
            set
            {
                if (Equals(dayTimeModel, value))
                {
                    return;
                }

                dayTimeModel = value;
                OnPropertyChanged(nameof(WorkStartTime));
                OnPropertyChanged(nameof(WorkEndTime));
                OnPropertyChanged(nameof(WorkPauseStartTime));
                OnPropertyChanged(nameof(WorkPauseTotalTime));
                OnPropertyChanged(nameof(DayTimeModel));
            }
        }

        public DayTimeRegistrationViewModel(BasicNavigationViewModel parent)
        {
            _dayRegistrationStore = UnityConfig
                .Container.Resolve<IStorageFactory>()
                .GetListStore<DayRegistration>(false);

            _appLog = UnityConfig.Container.Resolve<IAppLog>();

            // Both buttons start enabled; each is disabled only while its own command is running.
            StartRegistrationButtonIsEnabled = true;
            StopRegistrationButtonIsEnabled = true;

            StartRegistrationCommand = new Command(StartRegistration);
            StopRegistrationCommand = new Command(StopRegistration);

            PauseRegistrationCommand = new Command(PauseRegistration);
            ResumeRegistrationCommand = new Command(ResumeRegistration);
            _parent = parent;
            // Created last, once the commands and parent are set, because the manager receives
            // this instance.
            TimeManager = new TimeRegistrationManager(this);
        }

        /// <summary>
        /// Activate and Deactivate only flip TimeManager.IsActive and raise a change for
        /// TimeManager; they do not reload the registration.
        /// </summary>
        public async Task Activate()
        {
            TimeManager.IsActive = true;
            await UpdateTimeRegistration();
        }

        public async Task Deactivate()
        {
            TimeManager.IsActive = false;
            await UpdateTimeRegistration();
        }

        public async Task Initialize()
        {
            var regs = await _dayRegistrationStore.Load();
            // Picks the earliest registration started today with no end; with today's 08:00 entry
            // closed and a 13:00 entry open, the 13:00 one is chosen, and one from yesterday still
            // open is ignored. With no match DayTimeModel becomes null.
            var currentDayTimeModel = regs
                .Where(r => r.StartRegistration.Date == DateTime.Today && !r.EndRegistration.HasValue)
                .OrderBy(r => r.StartRegistration)
                .FirstOrDefault();

            DayTimeModel = currentDayTimeModel;
        }

        private async void StartRegistration()
        {
            _appLog.LogEvent("StartDayTime");
            // Disabled before the await to block a second tap from creating a duplicate
            // registration; re-enabled once the start has completed.
            StartRegistrationButtonIsEnabled = false;
            // Keeps the open registration found by Initialize; a new one stamped with the current
            // time is created only when none is loaded.
            DayTimeModel = DayTimeModel ?? new DayRegistration { StartRegistration = DateTime.Now };

            await _dayRegistrationStore.Update(DayTimeModel, x => x.StartRegistration);
            // The manager is started only after the registration has been saved.
            TimeManager.StartRegistration();
            await UpdateTimeRegistration();
            StartRegistrationButtonIsEnabled = true;
        }

        private async void PauseRegistration()
        {
            _appLog.LogEvent("PauseDayTime");

            //synchronous otherwise WorkPauseStartTime would be overwritten wen stop is clicked immediately
            TimeManager.PauseRegistration();

            // Saves after the manager's pause call; every save in this class passes the same
            // StartRegistration selector to Update.
            await _dayRegistrationStore.Update(DayTimeModel, x => x.StartRegistration);
            await UpdateTimeRegistration();
        }

        private async void ResumeRegistration()
        {
            _appLog.LogEvent("ResumeDayTime");

            TimeManager.ResumeRegistration();

            await _dayRegistrationStore.Update(DayTimeModel, x => x.StartRegistration);
            await UpdateTimeRegistration();
        }

        private async void StopRegistration()
        {
            _appLog.LogEvent("StopDayTime");
            // The alert is awaited before anything changes, so answering No leaves the
            // registration and the button untouched.
            var doStop = await _parent.DisplayAlert(_parent.Localizations["DayTimeRegistration_Text"], 
                _parent.Localizations["DayTimeRegistration_AreYourSure"], 
                _parent.Localizations["Yes_Text"],
                _parent.Localizations["No_Text"]);

            if (!doStop)
            {
                return;
            }
            StopRegistrationButtonIsEnabled = false;
            // Closing the day also drops any pause start, so a day stopped during a pause is saved
            // with no pause in progress.
            DayTimeModel.EndRegistration = DateTime.Now;
            DayTimeModel.WorkPauseStartTime = null;

            await _dayRegistrationStore.Update(DayTimeModel, x => x.StartRegistration);
            TimeManager.StopRegistration();
            // Saves again, signals the upload and reloads; the just-closed registration no longer
            // matches Initialize's filter, so DayTimeModel becomes null unless another open one
            // from today exists.
            await UpdateStopTimeRegistration();
            // Refresh is called only after the reload has finished.
            TimeManager.Refresh();
        }

        private async Task UpdateStopTimeRegistration()
        {
            try
            {
                await _dayRegistrationStore.Update(DayTimeModel, x => x.StartRegistration);
                OnPropertyChanged(nameof(DayTimeModel));

                // Asks background synchronization to upload day registrations; sent only when the
                // save above did not throw.
                MessagingCenter.Instance.Send(new JobMessage("DayRegistrationUpload"), "BackgroundSynchronization");
            }
            catch (Exception e)
            {
                // Failures are logged and reported to App Center instead of escaping to the async
                // void caller.
                Log.Error(e, "StopRegistration");
                Crashes.TrackError(e);
            }
            finally
            {
                // Runs even when the save fails, so the stop button is re-enabled and the model
                // reloaded on both paths.
                StopRegistrationButtonIsEnabled = true;
                await Initialize();
            }
        }

        public Task UpdateTimeRegistration()
        {
            OnPropertyChanged(nameof(TimeManager));
            return Task.CompletedTask;
        }

        public DateTime? WorkStartTime
        {
            // Getters return null when no registration is loaded; setters write straight into
            // DayTimeModel and so need one.
            get => DayTimeModel?.StartRegistration;
            set
            {
                if (Equals(WorkStartTime, value))
                {
                    return;
                }
                // StartRegistration is not nullable, so clearing the start time stores
                // DateTime.MinValue.
                DayTimeModel.StartRegistration = value ?? DateTime.MinValue;
                OnPropertyChanged(nameof(WorkStartTime));
            }
        }

        public DateTime? WorkEndTime
        {
            get => DayTimeModel?.EndRegistration;
            set
            {
                if (Equals(WorkEndTime, value))
                {
                    return;
                }
                DayTimeModel.EndRegistration = value;
                OnPropertyChanged(nameof(WorkEndTime));
            }
        }

        public DateTime? WorkPauseStartTime
        {
            get => DayTimeModel?.WorkPauseStartTime;
            set
            {
                if (Equals(WorkPauseStartTime, value))
                {
                    return;
                }
                DayTimeModel.WorkPauseStartTime = value;
                OnPropertyChanged(nameof(WorkPauseStartTime));
            }
        }

        public TimeSpan WorkPauseTotalTime
        {
            // Zero when no registration is loaded.
            get => DayTimeModel?.WorkPauseTotalTime ?? TimeSpan.Zero;
            set
            {
                if (Equals(WorkPauseTotalTime, value))
                {
                    return;
                }
                DayTimeModel.WorkPauseTotalTime = value;
                OnPropertyChanged(nameof(WorkPauseTotalTime));
            }
        }

        /// <summary>
        /// Localized texts come from the parent view model.
        /// </summary>
        public DefaultValueDictionary<string, string> Localizations => _parent.Localizations;
    }
}
