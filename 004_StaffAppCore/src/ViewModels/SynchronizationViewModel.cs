/*
 * Backs a page that lists background synchronization jobs from a local store, with the most
 * recently updated first. OnInitializing sets the title and loads the list once. The reload
 * command loads it again through a callback, the sync command sends a wake message for job
 * scheduling, and the details command shows a selected job's exception. Each setter raises a
 * change notification only when the value differs.
 */
namespace StaffApp.Core.ViewModels {

    using StaffApp.Core.Messaging;
    using StaffApp.Core.Store;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Unity;
    using Xamarin.Forms;

    public class SynchronizationViewModel : BasicViewModel {
        private readonly IStore<List<JobDetail>> _jobDetailStore;
        private string _pageTitle;
        private List<JobDetail> _jobDetails;
        private Boolean _isRefreshing;
        public String PageTitle { 
            get => _pageTitle;
            private set {
                if(string.Equals(this._pageTitle, value, StringComparison.Ordinal))
                    return;

                _pageTitle = value;
                OnPropertyChanged();
            }
        }

        public List<JobDetail> JobDetails {
            get => _jobDetails;
            set {
                // For a List this compares references, so assigning a newly sorted list always
                // notifies, even when its contents match.
                if(object.Equals(this._jobDetails,value))
                    return;

                _jobDetails = value;
                OnPropertyChanged();
            }
        }


        public ICommand ReloadCommand { get; }

        public ICommand SynchronizationCommand { get; }

        public ICommand ShowExceptionDetailsCommand { get; }


        public Boolean IsRefreshing {
            get => this._isRefreshing;
            set {
                if(this._isRefreshing == value)
                    return;

                this._isRefreshing = value;
                OnPropertyChanged();
            }
        }

        public SynchronizationViewModel() {
            this._jobDetailStore = UnityConfig.Container.Resolve<IStorageFactory>().GetListStore<JobDetail>(true);

            this.ReloadCommand = new Command(this.Reload);
            this.SynchronizationCommand = new Command(this.TriggerSynchronization);
            this.ShowExceptionDetailsCommand = new Command(this.ShowExceptionDetails);
        }

        private async void ShowExceptionDetails(Object obj) {
            // Parameters that are not a JobDetail, or jobs with no exception, are ignored so that
            // no empty alert appears.
            if(!(obj is JobDetail selectedJobDetail))
                return;

            if(selectedJobDetail.Exception == null)
                return;

            await this.Page.DisplayAlert("Detail", selectedJobDetail.Exception.ToString(), this.Localizations["OK_Text"]);
        }

        private async void TriggerSynchronization() {
            // Only receivers subscribed with the same message string are woken. The alert confirms
            // that the signal was sent, not that synchronization has finished.
            MessagingCenter.Instance.Send(new WakeJobSchedulingMessage(), "BackgroundSynchronization");

            await this.Page.DisplayAlert(
                this.Localizations["SynchronizationQueue_Text"],
                this.Localizations["SynchronizationQueue_JobManagementSignalled"],
                this.Localizations["OK_Text"]);
        }

        /// <summary>
        ///     Reloads the data from the local storage.
        /// </summary>
        private void Reload() {
            // The callback sorts jobs by LastUpdate descending and assigns them through
            // BeginInvokeOnMainThread, so the bound list changes on the UI thread.
            this._jobDetailStore.Load(
                jobs => {
                    // Update the UI on the mainthread. Otherwise Exceptions can occur
                    Device.BeginInvokeOnMainThread(()
                        => this.JobDetails = jobs.OrderByDescending(x => x.LastUpdate).ToList());
                });

            // The refresh indicator is cleared right after the load starts, without waiting for
            // the callback to assign the list.
            this.IsRefreshing = false;
        }

        protected override async Task OnInitializing() {
            this.PageTitle = this.Localizations["SynchronizationQueue_Text"];

            // Uses the awaited overload and assigns directly, with the same ordering as Reload.
            var jobDetails = await this._jobDetailStore.Load();

            this.JobDetails = jobDetails.OrderByDescending(x => x.LastUpdate).ToList();
        }
    }
}
