/*
 * Shows HR documents in two lists, personal and company, fetched from the online action service
 * each time the page appears and again when an HR_DOCUMENTS_SYNCED notification arrives.
 * Configuration rules loaded during initialization can hide either list, and the visibility and
 * height properties derive from those flags and the list counts. Downloads go through
 * HrDownloadManager, and download or connection notifications become NotificationMessage through
 * the notification factory.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;

namespace StaffApp.Core.ViewModels
{
    public class HrDocumentsViewModel : BasicViewModel
    {
        /// <summary>
        /// Both flags start true, so until OnInitializing has loaded the configuration a list
        /// counts as shown whenever it has items.
        /// </summary>
        private bool _canShowMyDocuments = true;
        private bool _canShowCompanyDocuments = true;
        private readonly IStore<ConfigurationRules> _configurationStore;
        private readonly IOnlineActionService _onlineAction;
        private readonly INotificationMessageFactory _notificationFactory;

        public HrDocumentsViewModel()
        {
            DownloadManager = new HrDownloadManager(this);

            DownloadDocumentCommand = new Xamarin.Forms.Command(DownloadAttachment);
            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _configurationStore = storageFactory.GetItemStore<ConfigurationRules>(true);

            _onlineAction = UnityConfig.Container.Resolve<IOnlineActionService>();
            _notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();
            
            MyDocuments = new ObservableCollection<HrDocument>();
            CompanyDocuments = new ObservableCollection<HrDocument>();
        }

        protected override async Task OnAppearing()
        {
            await ReloadDocuments();
        }

        protected override async Task OnInitializing()
        {
            // Unsubscribing first means a repeated initialization leaves this instance with a
            // single subscription to "Notifications".
            Xamarin.Forms.MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");
            Xamarin.Forms.MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(this, "Notifications", ShowNotification);

            var config = await _configurationStore.Load();

            // The flags gate only HasMyDocuments and HasCompanyDocuments; the lists and the height
            // requests still follow the loaded documents.
            _canShowMyDocuments = config.HasMyDocumentsEnabled;
            _canShowCompanyDocuments = config.HasCompanyDocumentsEnabled;
        }

        public IDownloadManager DownloadManager { get; }

        public ICommand DownloadDocumentCommand { get; }

        public bool HasNoDocuments => !HasMyDocuments && !HasCompanyDocuments;

        public bool HasMyDocuments
        {
            get
            {
                if (!_canShowMyDocuments)
                {
                    return false;
                }

                return (MyDocuments?.Count ?? 0) > 0;
            }
        }

        public bool HasNoMyDocuments => !HasMyDocuments;

        /// <summary>
        /// Fixed 50 units per row: three documents give 150, a null or empty list gives 0. The
        /// configuration flag is not applied here.
        /// </summary>
        public int MyDocumentsHeightRequest => (MyDocuments?.Count ?? 0) * 50;

        public bool HasCompanyDocuments
        {
            get
            {
                if (!_canShowCompanyDocuments)
                {
                    return false;
                }

                return (CompanyDocuments?.Count ?? 0) > 0;
            }
        }

        public bool HasNoCompanyDocuments => !HasCompanyDocuments;

        public int CompanyDocumentsHeightRequest => (CompanyDocuments?.Count ?? 0) * 50;

        private NotificationMessage notificationMessage;
        public NotificationMessage NotificationMessage
        {
            get => notificationMessage;
            set
            {
                if (Equals(notificationMessage, value))
                {
                    return;
                }

                notificationMessage = value;
                OnPropertyChanged(nameof(NotificationMessage));
            }
        }

        private ObservableCollection<HrDocument> myDocuments;
        public ObservableCollection<HrDocument> MyDocuments
        {
            get => myDocuments;
            set
            {
                if (Equals(myDocuments, value))
                {
                    return;
                }

                myDocuments = value;
                // Every property derived from the list is announced when the list is replaced;
                // adding to the same collection raises none of these.
                OnPropertyChanged(nameof(HasMyDocuments));
                OnPropertyChanged(nameof(HasNoDocuments));
                OnPropertyChanged(nameof(HasNoMyDocuments));
                OnPropertyChanged(nameof(MyDocumentsHeightRequest));
                OnPropertyChanged(nameof(CompanyDocumentsHeightRequest));
                OnPropertyChanged(nameof(MyDocuments));
            }
        }

        private ObservableCollection<HrDocument> companyDocuments;
        public ObservableCollection<HrDocument> CompanyDocuments
        {
            get => companyDocuments;
            set
            {
                if (Equals(companyDocuments, value))
                {
                    return;
                }

                companyDocuments = value;
                OnPropertyChanged(nameof(HasCompanyDocuments));
                OnPropertyChanged(nameof(HasNoDocuments));
                OnPropertyChanged(nameof(HasNoCompanyDocuments));
                OnPropertyChanged(nameof(CompanyDocumentsHeightRequest));
                OnPropertyChanged(nameof(CompanyDocuments));
            }
        }

        private async void DownloadAttachment(object argument)
        {
            // The command argument is passed on as an HrDocument; anything of another type reaches
            // the download manager as null.
            var item = argument as HrDocument;
            await DownloadManager.DownloadAttachment(item);
        }

        private async void ShowNotification(SimpleNotificationMessage msg)
        {
            // Download, no-connection and clear subjects are mapped by the factory, which hands
            // the result back through the callback; any other subject apart from the sync one is
            // ignored.
            switch (msg.Subject)
            {
                case "FILE_DOWNLOADING":
                case "NO_CONNECTION":
                case "CLEAR":
                    _notificationFactory.CreateNotification(msg, x => NotificationMessage = x);
                    break;
                case "HR_DOCUMENTS_SYNCED":
                    await ReloadDocuments();
                    break;
            }
        }

        private async Task ReloadDocuments()
        {
            // A reload requested while one is running is dropped, not queued, so a sync
            // notification arriving mid-load starts no second fetch.
            if (IsLoading)
            {
                return;
            }
            
            IsLoading = true;

            var results = await _onlineAction.GetHrDocuments();

            // The single result list is split by DocumentType, and entries of any other type
            // appear in neither list. Assigning new collections runs the setters, which refresh
            // the visibility and height properties.
            MyDocuments = results.Where(x => x.DocumentType == HrDocumentType.My).ToObservableCollection();
            CompanyDocuments = results.Where(x => x.DocumentType == HrDocumentType.Company).ToObservableCollection();

            IsLoading = false;
        }
    }
}
