/*
 * Backs a Xamarin.Forms screen where a person fills in and submits a new absence request. The
 * constructor resolves services from the Unity container and starts both dates at tomorrow with
 * midnight times. OnInitializing then loads the part-of-day options, the absence reasons from the
 * online service, and whether remarks may be edited, based on the stored login state. Each date,
 * time and choice setter re-runs its own validator, which refills a bound error list, and the date
 * and time setters keep the end from falling before the start. Confirm runs every validator,
 * copies the chosen values into NewRequest, saves it, and then shows the remaining balance or a
 * localized error. NewRequest is read without a null check, so it has to be assigned before
 * Confirm runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Xamarin.Forms;
using Unity;
using Microsoft.AppCenter.Analytics;
using System.ComponentModel;
using System.Windows.Input;
using static StaffApp.Core.Messaging.Topics;
using StaffApp.Core.Messaging;
using Infrastructure.Shared;
using StaffApp.Core.Services.Contract;
using HrRequest = StaffApp.Core.Store.HrRequest;
using OptionList = StaffApp.Core.Store.OptionList;

namespace StaffApp.Core.ViewModels
{
    public class HrRequestVacationNewViewModel: BasicNavigationViewModel
    {
        /// <summary>
        /// The date and time fields are nullable, but the public properties read them with
        /// fallbacks: tomorrow for the dates and TimeSpan.Zero for the times.
        /// </summary>
        private readonly IOnlineActionService _onlineAction;
        private readonly IStore<AppState> _appStateStore;        
        private DateTime? _startDate;
        private DateTime? _endDate;
        private TimeSpan? _startTime;
        private TimeSpan? _endTime;
        /// <summary>
        /// Holds the result of the last validation run by Confirm and is exposed through IsValid();
        /// it stays false until Confirm has run.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Set while Confirm is running so that a second command invocation during the awaited save
        /// returns at once.
        /// </summary>
        private bool _isBusy = false;

        /// <summary>
        /// The error lists are created here so the validators can call Clear on them even if a
        /// setter fires before OnInitializing replaces the lists.
        /// </summary>
        public HrRequestVacationNewViewModel()
        {
            _onlineAction = UnityConfig.Container.Resolve<IOnlineActionService>();
            _appStateStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>();
            ConfirmCommand = new Command(Confirm);
            // By default, finishing pops the current page once the save has succeeded.
            OnFinished = async () =>
            {
                await PopAsync<Page>();
            };
            EndDateErrors = new List<string>();
            PartOfDayErrors = new List<string>();
            SelectedUnavailableReasonErrors = new List<string>();
            StartDateErrors = new List<string>();
            _startDate = MinStartDate;
            _startTime = TimeSpan.Zero;
            _endDate = MinStartDate;
            _endTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Re-validates the start fields only when the argument is a property-change event for the
        /// TimePicker's Time property; any other object or property name is ignored.
        /// </summary>
        private void ValidateStartTime(object obj)
        {
            PropertyChangedEventArgs args = obj as PropertyChangedEventArgs;
            if (args?.PropertyName == TimePicker.TimeProperty.PropertyName)
                ValidateStartDate();
        }

        private void ValidateEndTime(object obj)
        {
            PropertyChangedEventArgs args = obj as PropertyChangedEventArgs;
            if (args?.PropertyName == TimePicker.TimeProperty.PropertyName)
                ValidateEndDate();
        }

        /// <summary>
        /// The non-short-circuit &amp; makes all four validators run, so every field shows its
        /// errors together. For example, with no part of day and no reason chosen, both
        /// PartOfDayErrors and SelectedUnavailableReasonErrors get a message and the result is
        /// false.
        /// </summary>
        private bool ValidateAll()
        {
            return ValidatePartOfDay() & ValidateStartDate() & ValidateEndDate() & ValidateSelectedUnavailableReason();
        }

        public bool ValidatePartOfDay()
        {
            PartOfDayErrors.Clear();
            if(PartOfDay == null)
            {
                PartOfDayErrors.Add(Localizations["Validation_Required"]);
            }
            OnPropertyChanged(nameof(PartOfDayErrors));
            return PartOfDayErrors.Count <= 0;
        }
        /// <summary>
        /// Adds one Required entry for a missing date and, for a part-day request, another for a
        /// missing time, so the list can hold two entries.
        /// </summary>
        public bool ValidateStartDate()
        {
            StartDateErrors.Clear();
            if (!_startDate.HasValue)
            {
                StartDateErrors.Add(Localizations["Validation_Required"]);
            }
            // With no part of day chosen, the method returns true before raising the change
            // notification, so the overall result then depends on ValidatePartOfDay.
            if (PartOfDay == null)
            {
                // Other error will show
                return true;
            }
            if (!PartOfDay.IsFullDay && !_startTime.HasValue)
            {
                StartDateErrors.Add(Localizations["Validation_Required"]);
            }
            OnPropertyChanged(nameof(StartDateErrors));
            return StartDateErrors.Count <= 0;
        }

        public bool ValidateEndDate()
        {
            EndDateErrors.Clear();
            if (!_endDate.HasValue)
            {
                EndDateErrors.Add(Localizations["Validation_Required"]);
            }
            if (PartOfDay == null)
            {
                // Other error will show
                return true;
            }
            if (!PartOfDay.IsFullDay && !_endTime.HasValue)
            {
                EndDateErrors.Add(Localizations["Validation_Required"]);
            }
            OnPropertyChanged(nameof(EndDateErrors));
            return EndDateErrors.Count <= 0;

        }

        public bool ValidateSelectedUnavailableReason()
        {
            SelectedUnavailableReasonErrors.Clear();
            if (SelectedUnavailableReason == null)
            {
                SelectedUnavailableReasonErrors.Add(Localizations["Validation_Required"]);
            }
            OnPropertyChanged(nameof(SelectedUnavailableReasonErrors));
            return SelectedUnavailableReasonErrors.Count <= 0;
        }

        /// <summary>
        /// Both options are created here. IsFullDay decides whether times are shown (UseTimePart),
        /// whether they are validated, and how Confirm builds the end timestamp.
        /// </summary>
        protected override async Task OnInitializing()
        {
            if (Page != null)
                Page.Title = Localizations["HrRequest_Absence_New_Title"];
            PartOfDay fullDayOption = new PartOfDay
            {
                DisplayText = Localizations["HrRequest_FullDay"],
                IsFullDay = true
            };
            PartOfDay partOfDayOption = new PartOfDay
            {
                DisplayText = Localizations["HrRequest_PartOfDay"],
                IsFullDay = false
            };
            PartOfDayList = new List<PartOfDay>
            {
                fullDayOption,
                partOfDayOption
            };
            // The absence reasons come from the online service on every initialization, so the
            // picker has no items until this await completes.
            UnavailableReasons = await _onlineAction.GetList("PersonUnavailableReason", "");
            // Replacing the lists with new instances makes each setter raise a notification, which
            // clears any errors shown before.
            EndDateErrors = new List<string>();
            PartOfDayErrors = new List<string>();
            SelectedUnavailableReasonErrors = new List<string>();
            StartDateErrors = new List<string>();
            AppState appState = await _appStateStore.Load();
            // Remarks are editable only when the stored token's product type equals the enum value
            // tested here; Confirm copies Remark into the request only in that case.
            CanAddRemarks = appState.LastKnownLoginState.Token.ProductType == Infrastructure.Shared.Enums.ProductTypeEnum.Beehive;
        }
        public ICommand ConfirmCommand { get; }

        public bool IsNotBusy => !_isBusy;

        private HrRequest newRequest;
        /// <summary>
        /// The setter also raises a notification for Remark, because Remark reads and writes
        /// NewRequest.Remarks and has no field of its own.
        /// </summary>
        public HrRequest NewRequest
        {
            get { return newRequest; }
            set
            {
                if (Equals(newRequest, value)) return;
                newRequest = value;
                OnPropertyChanged(nameof(Remark));
                OnPropertyChanged(nameof(NewRequest));
            }
        }

        private List<OptionList> unavailableReasons;
        public List<OptionList> UnavailableReasons
        {
            get { return unavailableReasons; }
            set
            {
                if (Equals(unavailableReasons, value)) return;
                unavailableReasons = value;
                OnPropertyChanged(nameof(UnavailableReasons));
            }
        }

        private List<PartOfDay> partOfDayList;
        public List<PartOfDay> PartOfDayList
        {
            get { return partOfDayList; }
            set
            {
                if (Equals(partOfDayList, value)) return;
                partOfDayList = value;
                OnPropertyChanged(nameof(PartOfDayList));
            }
        }

        private PartOfDay partOfDay;
        /// <summary>
        /// The setter notifies UseTimePart, which is derived from this value, and then validates,
        /// so choosing an option clears the Required error.
        /// </summary>
        public PartOfDay PartOfDay
        {
            get { return partOfDay; }
            set
            {
                if (Equals(partOfDay, value)) return;
                partOfDay = value;
                OnPropertyChanged(nameof(UseTimePart));
                OnPartOfDayChanged();
                OnPropertyChanged(nameof(PartOfDay));
            }

        }

        public void OnPartOfDayChanged()
        {
            ValidatePartOfDay();
        }

        private List<string> partOfDayErrors;
        public List<string> PartOfDayErrors
        {
            get
            {
                return partOfDayErrors;
            }
            set
            {
                if (Equals(partOfDayErrors, value))
                    return;
                partOfDayErrors = value;
                OnPropertyChanged(nameof(PartOfDayErrors));
            }
        }

        private bool canAddRemarks;
        public bool CanAddRemarks
        {
            get => canAddRemarks;
            set
            {
                if (canAddRemarks == value)
                    return;
                canAddRemarks = value;
                OnPropertyChanged(nameof(CanAddRemarks));
            }
        }

        private Func<Task> onFinished;
        public Func<Task> OnFinished
        {
            get
            {
                return onFinished;
            }
            set
            {
                if (Equals(onFinished, value))
                    return;
                onFinished = value;
                OnPropertyChanged(nameof(OnFinished));
            }
        }

        /// <summary>
        /// The setter keeps the end date on or after the start date. If the new start is later than
        /// the end, the end is moved to the same day. If the two dates fall in different years,
        /// only notifications are raised, so the end picker re-reads MaxEndDate; _endDate itself is
        /// left unchanged.
        /// </summary>
        public DateTime StartDate
        {

            get => _startDate ?? MinStartDate;
            set
            {
                _startDate = value;
                ValidateStartDate();
                if (_endDate < _startDate)
                {
                    // Make sure EndDate does not end up before StartDate
                    _endDate = _startDate;
                    OnPropertyChanged(nameof(MaxEndDate));
                    OnPropertyChanged(nameof(EndDate));
                    OnPropertyChanged(nameof(StartDate));
                }
                else if (_endDate.Value.Year != _startDate.Value.Year)
                {
                    // Make sure both dates are consistent
                    OnPropertyChanged(nameof(StartDate));
                    OnPropertyChanged(nameof(MaxEndDate));
                    OnPropertyChanged(nameof(EndDate));
                }
                else
                {
                    OnPropertyChanged(nameof(MaxEndDate));
                    OnPropertyChanged(nameof(StartDate));
                }
            }
        }
        /// <summary>
        /// The earliest selectable date is tomorrow, so a new request cannot start today.
        /// </summary>
        public DateTime MinStartDate => DateTime.Today.AddDays(1);
        /// <summary>
        /// The end date is capped at 31 December of the start year, which keeps a request within
        /// one calendar year.
        /// </summary>
        public DateTime MaxEndDate => new DateTime(StartDate.Year, 12, 31);

        /// <summary>
        /// After storing the value, the setter compares the full start and end timestamps. If the
        /// end is now earlier, only the end time is raised to the start's time of day. For example,
        /// on the same day, moving the start to 14:00 while the end is 10:00 sets the end to 14:00.
        /// </summary>
        public TimeSpan StartTime
        {
            get => _startTime ?? TimeSpan.Zero;
            set
            {
                _startTime = value;
                // Force refresh the start time
                OnPropertyChanged(nameof(StartTime));
                ValidateStartDate();
                if (_startTime == null)
                    return;
                DateTime startDateTime = StartDate.Date.Add(StartTime);
                DateTime endDateTime = EndDate.Date.Add(EndTime);
                if (endDateTime < startDateTime)
                {
                    // Subtracting the midnight of the timestamp leaves its time of day, which here
                    // equals StartTime.
                    _endTime = startDateTime - startDateTime.Date;
                    OnPropertyChanged(nameof(EndTime));
                }
            }
        }

        private List<string> startDateErrors;
        public List<string> StartDateErrors
        {
            get
            {
                return startDateErrors;
            }
            set
            {
                if (Equals(startDateErrors, value))
                    return;
                startDateErrors = value;
                OnPropertyChanged(nameof(StartDateErrors));
            }
        }

        /// <summary>
        /// Mirrors StartDate from the other side: moving the end before the start pulls the start
        /// back to the same day.
        /// </summary>
        public DateTime EndDate
        {
            get => _endDate ?? MinStartDate;
            set
            {
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
                ValidateEndDate();
                if (_endDate < _startDate)
                {
                    _startDate = _endDate;
                    OnPropertyChanged(nameof(StartDate));
                }
            }
        }

        /// <summary>
        /// Mirrors StartTime: if the new end time puts the end before the start, the start time is
        /// lowered to match. For example, on the same day, with the start at 14:00 and the end set
        /// to 10:00, the start becomes 10:00.
        /// </summary>
        public TimeSpan EndTime
        {
            get => _endTime ?? TimeSpan.Zero;
            set
            {
                _endTime = value;
                OnPropertyChanged(nameof(EndTime));
                ValidateEndDate();
                if (_endDate == null)
                    return;
                DateTime startDateTime = StartDate.Date.Add(StartTime);
                DateTime endDateTime = EndDate.Date.Add(EndTime);
                if (endDateTime < startDateTime)
                {
                    _startTime = endDateTime - endDateTime.Date;
                    OnPropertyChanged(nameof(StartTime));
                }
            }
        }

        private List<string> endDateErrors;
        public List<string> EndDateErrors
        {
            get
            {
                return endDateErrors;
            }
            set
            {
                if (Equals(endDateErrors, value))
                    return;
                endDateErrors = value;
                OnPropertyChanged(nameof(EndDateErrors));
            }
        }

        private OptionList selectedUnavailableReason;
        public OptionList SelectedUnavailableReason
        {
            get => selectedUnavailableReason;
            set
            {
                if (Equals(selectedUnavailableReason, value))
                    return;
                selectedUnavailableReason = value;
                OnSelectedUnavailableReasonChanged();
                OnPropertyChanged(nameof(SelectedUnavailableReason));
            }
        }

        public void OnSelectedUnavailableReasonChanged()
        {
            ValidateSelectedUnavailableReason();
        }

        private List<string> selectedUnavailableReasonErrors;
        public List<string> SelectedUnavailableReasonErrors
        {
            get
            {
                return selectedUnavailableReasonErrors;
            }
            set
            {
                if (Equals(selectedUnavailableReasonErrors, value))
                    return;
                selectedUnavailableReasonErrors = value;
                OnPropertyChanged(nameof(SelectedUnavailableReasonErrors));
            }
        }

        /// <summary>
        /// When NewRequest is null, reads return null and writes are dropped, but the notification
        /// is still raised.
        /// </summary>
        public string Remark
        {
            get
            {
                return NewRequest?.Remarks;
            }
            set
            {
                if (String.Equals(Remark, value, StringComparison.Ordinal))
                    return;
                if(NewRequest != null && NewRequest.Remarks != value)
                {
                    NewRequest.Remarks = value;
                }
                OnPropertyChanged(nameof(Remark));
            }
        }

        /// <summary>
        /// True only when the part-day option is selected; with no selection, the null-conditional
        /// yields null, which is not equal to false.
        /// </summary>
        public bool UseTimePart
        {
            get => PartOfDay?.IsFullDay == false;
        }

        internal bool IsValid()
        {
            return _isValid;
        }

        /// <summary>
        /// This runs as async void from the command, so the _isBusy flag reset in the finally block
        /// is the only guard against overlapping saves.
        /// </summary>
        private async void Confirm()
        {
            if (_isBusy)
            {
                return;
            }
            try
            {
                _isBusy = true;
                // Validation errors are already bound to the screen by the validators, so an
                // invalid form returns without an alert.
                _isValid = ValidateAll();
                if (!_isValid)
                {
                    return; // Error already displayed
                }
                if (!_startDate.HasValue || !_endDate.HasValue)
                {
                    throw new NullReferenceException($"Program error: Logic for validation of the start or end date failed");
                }
                // Both dates are first truncated to midnight, then extended according to the
                // chosen part of day.
                NewRequest.StartDate = _startDate.Value.Date;
                NewRequest.EndDate = _endDate.Value.Date;
                if (PartOfDay.IsFullDay)
                {
                    // For a full-day request the end becomes the last second of the end day. For
                    // example, an end date at 00:00:00 becomes 23:59:59 on that same day.
                    NewRequest.EndDate = NewRequest.EndDate.Value.AddDays(1).AddSeconds(-1);
                }
                else
                {
                    // For a part-day request the picked times are added to the midnight dates,
                    // giving exact start and end timestamps.
                    NewRequest.StartDate = NewRequest.StartDate.Add(StartTime);
                    NewRequest.EndDate = NewRequest.EndDate.Value.Add(EndTime);
                }
                NewRequest.ApprovalState = Infrastructure.Shared.Enums.HrRequestApprovalState.RequestedByPerson;
                NewRequest.UnavailableReasonDescription = SelectedUnavailableReason.DisplayText;
                NewRequest.UnavailableReasonGuid = SelectedUnavailableReason.ReferenceGuid;
                if (CanAddRemarks)
                {
                    NewRequest.Remarks = Remark;
                }
                HrRequestDemandResponse result = await _onlineAction.SaveHrRequest(NewRequest);
                if (result.Success)
                {
                    // Display remaining balance
                    if (result.AvailableAfterDemand.HasValue)
                    {
                        string msg = string.Format(
                            Localizations["Message_Counter_RemainingAfterDemand"],
                            NewRequest.UnavailableReasonDescription,
                            result.AvailableAfterDemand.Value
                        );
                        await DisplayAlert(Localizations["Info_Title"], msg, Localizations["OK_Text"]);
                    }
                    await OnFinished();
                }
                else
                {
                    string errorMessage = Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"];
                    if (!String.IsNullOrEmpty(result.ErrorCode))
                    {
                        // A code with this prefix is split on '_'. Only when it has exactly two
                        // parts does the second part fill the message together with the reason's
                        // display text; otherwise the generic message is kept.
                        if (result.ErrorCode.StartsWith("AbsenceCanNotBeDemandedNotEnoughHolidayLeft"))
                        {
                            string[] parts = result.ErrorCode.Split('_');
                            if (parts.Length == 2)
                            {
                                errorMessage = string.Format(
                                    Localizations["Error_AbsenceCanNotBeDemandedNotEnoughHolidayLeft_Text"],
                                    parts[1],
                                    SelectedUnavailableReason.DisplayText
                                );
                            }
                        }
                        else
                        {
                            // Any other code is mapped to the localization key
                            // "Error_<code>_Text".
                            errorMessage = Localizations["Error_" + result.ErrorCode + "_Text"];
                        }
                    }
                    await DisplayAlert(Localizations["Error_Title"], errorMessage, Localizations["OK_Text"]);
                }
            }
            finally
            {
                _isBusy = false;
            }
        }

    }
}
