/*
 * Drives the NFC location check for starting or stopping a registration by swapping the child view
 * model held in NfcViewModel. OnInitializing shows a start or stop scanning screen depending on
 * the start flag, and those child view models call back into this class through TagScanned,
 * TagNotWorking, RegisterProblem and RetryScan. A scanned tag equal to the site tag leads to a
 * success screen; on stop, the registration is also stamped with an end time, marked unsynced and
 * written into the stored list under its joined planning-guid key. Any other tag, or a scan
 * failure, leads to a problem screen. The task completion source is handed on to the success and
 * problem view models rather than completed here.
 */
using StaffApp.Core.Helpers;
using Serilog;
using StaffApp.Core.ViewModels.Nfc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.Nfc;
using Microsoft.AppCenter.Crashes;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.ViewModels
{
    public class ScanNfcTagViewModel : BasicViewModel, INfcTagActions
    {
        /// <summary>
        /// The child view model currently shown; every screen change in this class is a
        /// reassignment of this value through NfcViewModel, which raises PropertyChanged.
        /// </summary>
        private object _nfcViewModel;
        private readonly INfcTagScanner _nfcTagScanner;
        private readonly ExecutionRegistration _registrationModel;
        private readonly IStore<List<ExecutionRegistration>> _registrationStore;
        private readonly string _siteTagUuid;
        private string _nfcScanTitle;
        private readonly bool _start;
        private readonly TaskCompletionSource<LocationCheckRegistrationProblem?> _nfcTagScanningTaskCompletionSource;
        private readonly IAppLog _appLog;
        private readonly bool _allowRegisterProblem;
        private readonly string _code;

        public bool AllowRegistrationProblems => _allowRegisterProblem;

        public ScanNfcTagViewModel(INfcTagScanner nfcTagScanner,
                                   ExecutionRegistration registrationModel,
                                   IStore<List<ExecutionRegistration>> registrationStore,
                                   string siteTagUuid,
                                   string code,
                                   bool start,
                                   bool allowRegisterProblem,
                                   TaskCompletionSource<LocationCheckRegistrationProblem?> nfcTagScanningTaskCompletionSource)
        {
            // Only the completion source is null-checked; the other arguments are stored as given.
            _nfcTagScanningTaskCompletionSource = nfcTagScanningTaskCompletionSource ?? throw new ArgumentNullException(nameof(nfcTagScanningTaskCompletionSource));
            _nfcTagScanner = nfcTagScanner;
            _registrationModel = registrationModel;
            _registrationStore = registrationStore;
            _siteTagUuid = siteTagUuid;
            _start = start;
            // The logger comes from the Unity container rather than from a constructor argument.
            _appLog = UnityConfig.Container.Resolve<IAppLog>();
            _allowRegisterProblem = allowRegisterProblem;
            _code = code;
        }

        public string NfcScanTitle
        {
            get => _nfcScanTitle;
            set
            {
                // Ordinal comparison skips the notification when the title is unchanged.
                if (string.Equals(_nfcScanTitle, value, StringComparison.Ordinal))
                    return;
                _nfcScanTitle = value;
                OnPropertyChanged(nameof(NfcScanTitle));
            }
        }

        public object NfcViewModel
        {
            get => _nfcViewModel;
            set
            {
                if (Equals(_nfcViewModel, value))
                    return;
                _nfcViewModel = value;
                OnPropertyChanged(nameof(NfcViewModel));
            }
        }

        /// <summary>
        /// Chooses the first screen from the constructor's start flag; RetryScan builds the same
        /// screens.
        /// </summary>
        protected override Task OnInitializing()
        {
            if (_start)
            {
                NfcViewModel = new NfcStartRegistrationViewModel(this, _nfcTagScanner, _allowRegisterProblem);
                NfcScanTitle = "Start registration";
            }
            else
            {
                NfcViewModel = new NfcStopRegistrationViewModel(this, _nfcTagScanner, _allowRegisterProblem, _code);
                NfcScanTitle = "Stop registration";
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The direction comes from the start parameter supplied by the caller, not from the _start
        /// field.
        /// </summary>
        public Task TagScanned(string scannedTag, bool start)
        {
            // Plain == string equality, so the match is case-sensitive.
            if (scannedTag == _siteTagUuid)
            {
                if (start)
                {
                    _appLog.LogEvent("StartNFCScan", string.Join(",", _registrationModel.PlanningGuids));
                    NfcViewModel = new NfcScanSucceededViewModel(_nfcTagScanningTaskCompletionSource);
                }
                else
                {
                    _appLog.LogEvent("CompleteNFCScan", string.Join(",", _registrationModel.PlanningGuids));
                    // Local time from DateTime.Now, not UTC.
                    _registrationModel.StopExecution.WorkEndTime = DateTime.Now;
                    _registrationModel.StopExecution.IsSynced = false;
                    // Both sync flags are reset to false, marking the stop and the planning
                    // confirmation as pending again.
                    _registrationModel.ConfirmPlanningSynchronized.IsSynced = false;

                    // Key used to find this registration in the stored list, e.g. guids A and B
                    // give "A;B"; order matters, so the same guids in another order give a
                    // different key.
                    var planningGuids = string.Join(";", _registrationModel.PlanningGuids);

                    // The edit runs inside the Load callback on the loaded list: only the first
                    // entry with the same key is removed, then the current model is appended, so
                    // it ends up last in the list.
                    _registrationStore.Load(list =>
                    {
                        var existingRegistration = list.FirstOrDefault(listItem =>
                            string.Join(";", listItem.PlanningGuids) == planningGuids);

                        if (existingRegistration != null)
                        {
                            list.Remove(existingRegistration);
                        }

                        list.Add(_registrationModel);
                        _registrationStore.SaveChangesAsync(list);
                    });
                    NfcViewModel = new NfcStopScanSucceededViewModel(_nfcTagScanningTaskCompletionSource);
                }
            }
            else
            {
                _appLog.LogEvent("WrongNFCScan", string.Join(",", _registrationModel.PlanningGuids));
                // A wrong tag reuses the failure path with its own error title and the stop code.
                TagNotWorking(start, "WrongSiteTag_Error", _code);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// errorTitle is both the key for logging below and the title shown on the problem screen.
        /// </summary>
        public void TagNotWorking(bool start, string errorTitle, string code = "")
        {
            // Only these two titles are logged to Serilog and App Center; every other title,
            // including the wrong-tag one, goes straight to the problem screen.
            switch (errorTitle)
            {
                case "NFC_Scan_NoNDEFMessageOnTagError":
                    Log.Error(new NoNdefMessageOnTagException(), errorTitle);
                    Crashes.TrackError(new NoNdefMessageOnTagException());
                    break;
                case "NFC_Scan_UnknownContentsOnTagError":
                    Log.Error(new UnknownContentsOnTagException(), errorTitle);
                    Crashes.TrackError(new UnknownContentsOnTagException());
                    break;
            }

            if (start)
            {
                // The screen swap is posted to the UI thread, so it takes effect after this method
                // returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The start problem screen receives the allow-problem flag, while the stop
                    // problem screen below receives the code instead.
                    NfcViewModel = new NfcStartRegistrationProblemViewModel(this, _nfcTagScanningTaskCompletionSource,
                        errorTitle, _allowRegisterProblem);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NfcViewModel = new NfcStopRegistrationProblemViewModel(this, _nfcTagScanningTaskCompletionSource,
                        errorTitle, code);
                });
            }
        }

        /// <summary>
        /// Uses the constructor's _start flag, unlike TagScanned. On start the problem is only set
        /// on the model; on stop the model is also stamped, marked unsynced and written with
        /// Update, using the same joined-guid key as TagScanned.
        /// </summary>
        public async Task RegisterProblem(LocationCheckRegistrationProblem problem)
        {
            if (_start)
            {
                _registrationModel.StartExecution.LocationCheckProblem = problem;
            }
            else
            {
                _registrationModel.StopExecution.LocationCheckProblem = problem;
                _registrationModel.StopExecution.WorkEndTime = DateTime.Now;
                _registrationModel.StopExecution.IsSynced = false;
                _registrationModel.ConfirmPlanningSynchronized.IsSynced = false;
                await _registrationStore.Update(_registrationModel, x => string.Join(";", x.PlanningGuids));
            }
        }

        /// <summary>
        /// Resets the screen and title for another scan in the given direction.
        /// </summary>
        public void RetryScan(bool start)
        {
            if (start)
            {
                NfcViewModel = new NfcStartRegistrationViewModel(this, _nfcTagScanner, _allowRegisterProblem);
                NfcScanTitle = "Start registration";
            }
            else
            {
                NfcViewModel = new NfcStopRegistrationViewModel(this, _nfcTagScanner, _allowRegisterProblem, _code);
                NfcScanTitle = "Stop registration";
            }
        }
    }
}
