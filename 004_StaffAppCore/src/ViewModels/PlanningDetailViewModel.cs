/*
 * The view model behind a planning detail screen. It exposes the planning's fields for binding and
 * drives the start, pause, resume and stop steps of its time registration. Registration commands
 * log the event and may check other stored registrations for work that is still running. For
 * plannings with check-in and check-out they also capture the GPS location. They then run a wizard
 * or call TimeManager, persist the registration and post an upload job. SaveRegistration copies
 * sync flags from the stored copy, matched by joined planning GUIDs, before writing, and
 * OnAppearing and OnDestroy switch TimeManager on and off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;
using Newtonsoft.Json;
using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
	/// <summary>
	/// Implements IMustNavigate and IMustRegisterTime so this instance can be handed to the
	/// navigation manager, the start and stop wizards, the attachment download manager and
	/// TimeRegistrationManager.
	/// </summary>
	public class PlanningDetailViewModel : BasicNavigationViewModel, IMustNavigate, IMustRegisterTime
	{
		private readonly INavigationManager _navigationManager;
		private readonly IAppLog _appLog;
		private readonly IStore<AppState> _appStateStore;
		/// <summary>
		/// List store of all registrations; entries are identified by their PlanningGuids joined
		/// with ";" (see SaveRegistration and GuardStartRegistration).
		/// </summary>
		private readonly IStore<List<ExecutionRegistration>> _executionStore;
		private readonly CultureInfo _currentCultureInfoName;
		private readonly IOnlineActionService _actionService;
		private readonly ILocationManager _locationManager;
		private readonly INotificationMessageFactory _notificationFactory;
		private NotificationMessage _locationMessage;
		private bool _showSendSms;
		private bool _sendSmsEnabled;
		private bool _allowedToPause;
		/// <summary>
		/// Configured GPS tolerance radius; a value of zero is treated as unset by GpsTolerance.
		/// </summary>
		protected double _gpsTolerance;
		private string _locationName;
		/// <summary>
		/// Stays null until SetShowNotificationAction is called, and ShowNotification does nothing
		/// while it is null.
		/// </summary>
		private Action<SimpleNotificationMessage> _showNotification;

		public ExecutionRegistration Registration { get; }
		public Planning Planning { get; }

		/// <summary>
		/// Services come from the Unity container, and the ConfigurationRules flags are read only
		/// here, so configuration changes after construction do not alter the button or pause
		/// flags.
		/// </summary>
		public PlanningDetailViewModel(PlanningListItemViewModel viewModel, ConfigurationRules configuration, CultureInfo cultureInfo)
		{
			_navigationManager = UnityConfig.Container.Resolve<INavigationManager>();

			_executionStore = UnityConfig.Container.Resolve<IStorageFactory>().GetListStore<ExecutionRegistration>(false);
			_actionService = UnityConfig.Container.Resolve<IOnlineActionService>();
			_appLog = UnityConfig.Container.Resolve<IAppLog>();
			_appStateStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>(true);

			_currentCultureInfoName = cultureInfo;
			// The call button needs both the contact-information setting and a non-blank phone
			// number on the planning.
			ShowCallCustomerButton = configuration.HasClientContactInformationEnabled && !string.IsNullOrWhiteSpace(viewModel.Model.PhoneNumber);
			AllowedToPause = configuration.HasPauseTimeRegistrationEnabled;
			_gpsTolerance = configuration.GpsLocalizationToleranceRadius;

			_locationManager = UnityConfig.Container.Resolve<ILocationManager>();
			_notificationFactory = UnityConfig.Container.Resolve<INotificationMessageFactory>();

			Planning = viewModel.Model;
			Registration = viewModel.Registration;
			// Example: street "Main" and number "5" give "Main 5"; a null part renders as empty,
			// leaving a stray space.
			Address = new LocationAddress
			{
				StreetAndNumber = $"{Planning.LocationStreet} {Planning.LocationStreetNumber}",
				PostalCodeAndCity = $"{Planning.LocationPostalCode} {Planning.LocationCity}"
			};

			// The customer address is built only when a customer street exists; otherwise
			// CustomerAddress stays null, which the HQ check below relies on.
			if (!string.IsNullOrEmpty(Planning.CustomerStreet))
			{
				CustomerAddress = new LocationAddress
				{
					StreetAndNumber = $"{Planning.CustomerStreet} {Planning.CustomerStreetNumber}",
					PostalCodeAndCity = $"{Planning.CustomerPostalCode} {Planning.CustomerCity}"
				};
			}

			// Needs the HQ setting plus either a customer name or the customer address built
			// above, so this line must follow the address block.
			ShowCustomerHQInformation = configuration.HasShowHQAddressInApp && (!string.IsNullOrEmpty(Planning.CustomerName) || CustomerAddress != null);

			// LocationContacts may be null; "?.Any() == true" treats null the same as an empty
			// list.
			ShowContactsInformation = configuration.HasClientContactInformationEnabled && (LocationContacts?.Any() == true);
			Distance = viewModel.Distance;
			LocationName = viewModel.LocationName;

			// The manager receives this instance before any command exists and stays inactive
			// until OnAppearing.
			TimeManager = new TimeRegistrationManager(this);

			CallCustomerCommand = new Command(CallCustomer);
			CallEmployeeCommand = new Command(CallEmployee);
			StartNavigationCommand = new Command(StartNavigation);
			DownloadDocumentCommand = new Command(DownloadAttachment);
			SendMailCommand = new Command(SendMail);

			StartRegistrationCommand = new Command(StartRegistration);
			ResumeRegistrationCommand = new Command(ResumeRegistration);
			StopRegistrationCommand = new Command(StopRegistration);
			PauseRegistrationCommand = new Command(PauseRegistration);

			SendSmsCommand = new Command(SendSms);
		}

		protected override Task OnAppearing()
		{
			//The Timer watches for changes in the time registrations, so it will show the correct value for Timespan while registering!.
			TimeManager.IsActive = true;

			// The SMS button appears only while no work start time is known, from either the
			// registration or the planning, and the planning allows notifications. It is enabled
			// only while SmsSent is false, a flag that SendSms saves to the store.
			ShowSendSms = WorkStartTime == null && Planning.CanSendNotification;
			SendSmsEnabled = !Registration.SmsSent;

			return Task.CompletedTask;
		}

		protected override void OnDestroy()
		{
			// Pairs with the activation in OnAppearing.
			TimeManager.IsActive = false;
		}

		#region Time Registration

		public ITimeRegistrationManager TimeManager { get; }

		public NotificationMessage LocationMessage
		{
			get => _locationMessage;
			set
			{
				_locationMessage = value;
				OnPropertyChanged(nameof(LocationMessage));
			}
		}

		/// <summary>
		/// The factory builds the notification and hands it back through the callback, whose
		/// LocationMessage setter raises PropertyChanged.
		/// </summary>
		private void ShowLocationMessage(SimpleNotificationMessage msg)
		{
			_notificationFactory.CreateNotification(msg, x => LocationMessage = x);
		}

		private void ShowAcquiringLocationMessage()
		{
			ShowLocationMessage(new SimpleNotificationMessage("ACQUIRING_LOCATION")
			{
				Message = Localizations["Notification_Location_Acquiring"]
			});
		}

		private void HideAcquiringLocationMessage()
		{
			// A notification with the "CLEAR" key replaces the acquiring-location notice.
			ShowLocationMessage(new SimpleNotificationMessage("CLEAR"));
		}

		#endregion

		#region Actions

		public ICommand StartNavigationCommand { get; }

		private async void StartNavigation()
		{
			await _navigationManager.StartNavigation(this);
		}

		public ICommand DownloadDocumentCommand { get; }

		private async void DownloadAttachment(object argument)
		{
			// An AssignedResource yields its first attachment, or null when it has none. Any
			// argument that is neither an AssignedResource nor an Attachment becomes null through
			// "as".
			var attachment = argument switch
			{
				AssignedResource assignedResource => assignedResource.Attachments?.FirstOrDefault(),
				_ => argument as Attachment
			};

			var downloadManager = new AttachmentsDownloadManager(this);
			await downloadManager.DownloadAttachment(attachment);
		}

		public ICommand SendMailCommand { get; }

		private void SendMail(object argument)
		{
		}

		public bool ShowSendSms
		{
			get => _showSendSms;
			set
			{
				if (_showSendSms == value)
				{
					return;
				}

				_showSendSms = value;
				OnPropertyChanged(nameof(ShowSendSms));
			}
		}

		/// <summary>
		/// This is used to disable the button after it has been clicked.
		/// </summary>
		public bool SendSmsEnabled
		{
			get => _sendSmsEnabled;
			set
			{
				if (_sendSmsEnabled == value)
				{
					return;
				}

				_sendSmsEnabled = value;
				OnPropertyChanged(nameof(SendSmsEnabled));
			}
		}

		public ICommand SendSmsCommand { get; }

		/// <summary>
		/// Returns early when the planning disallows notifications. Once the arrival call
		/// completes, SmsSent is set and saved, so the button stays disabled when the page appears
		/// again.
		/// </summary>
		private async void SendSms()
		{
			if (!CanSendNotification)
			{
				return;
			}

			await _actionService.SendArrivalNotification(ReferenceGuid, Distance);

			Registration.SmsSent = true;
			SendSmsEnabled = false;

			await SaveRegistration();
		}

		public bool ShowCallCustomerButton { get; }

		public ICommand CallCustomerCommand { get; }

		private void CallCustomer()
		{
			CallNumber(Planning.PhoneNumber);
		}

		public ICommand CallEmployeeCommand { get; }

		private void CallEmployee(object phoneNumber)
		{
			CallNumber(phoneNumber);
		}

		#endregion

		#region Registration


		/// <summary>
		/// True when ReferenceGuidsInGroup has any entries.
		/// </summary>
		public bool IsGrouped => Planning.ReferenceGuidsInGroup.Any();

		public ICommand StartRegistrationCommand { get; }

		/// <summary>
		/// The order is: log, confirm a date other than today, check for concurrent work, capture
		/// the location, show the wizard, start the timer, then post the update. Backing out at the
		/// prompt, the guard or the wizard returns before TimeManager starts. A location captured
		/// before a cancelled wizard stays on the in-memory registration.
		/// </summary>
		private async void StartRegistration()
		{
			_appLog.LogEvent("StartRegistration", Planning.ReferenceGuid, null, true);

			//Show not today warning
			if (Planning.Date.Date != DateTime.Today)
			{
				var startAnyways = await DisplayAlert(Localizations["Planning_Text"],
					Localizations["Planning_Not_Today_Start_Anyways"], Localizations["OK_Text"], Localizations["Cancel_Text"]);

				if (!startAnyways)
				{
					return;
				}
			}

			if (!await GuardStartRegistration())
			{
				return;
			}

			if (Planning.HasCheckInAndOut)
			{
				// The acquiring-location notice shows while the device location is fetched, and
				// the hide callback clears it.
				Registration.StartExecution.Location = await _locationManager.GetCurrentLocation(ShowAcquiringLocationMessage, HideAcquiringLocationMessage);
			}

			var wizard = new StartPlanningWizard(this);
			if (!await wizard.Show())
			{
				return;
			}

			TimeManager.StartRegistration();

			await UpdateTimeRegistration();
		}

		public ICommand ResumeRegistrationCommand { get; }

		private async void ResumeRegistration()
		{
			_appLog.LogEvent("ResumeRegistration", Planning.ReferenceGuid, null, true);

			if (!await GuardStartRegistration())
			{
				return;
			}

			// A null resume time makes the command end without recording, saving or posting
			// anything.
			var resumeTime = TimeManager.ResumeRegistration();
			if (resumeTime == null)
			{
				return;
			}

			// The resume entry is added before SaveRegistration so the stored copy includes it.
			await AddPauseResume(resumeTime.Value, TimeActionEnum.Resume);

			await SaveRegistration();

			await UpdateTimeRegistration();
		}

		public ICommand StopRegistrationCommand { get; }

		/// <summary>
		/// The stop location is saved to the store before the wizard, so cancelling the wizard
		/// keeps that location stored while TimeManager keeps running.
		/// </summary>
		private async void StopRegistration()
		{
			_appLog.LogEvent("StopRegistration", Planning.ReferenceGuid, null, true);

			if (Planning.HasCheckInAndOut)
			{
				Registration.StopExecution.Location = await _locationManager.GetCurrentLocation(ShowAcquiringLocationMessage, HideAcquiringLocationMessage);
			}

			await SaveRegistration();

			var wizard = new StopPlanningWizard(this);
			if (!await wizard.Show())
			{
				return;
			}

			TimeManager.StopRegistration();

			await UpdateTimeRegistration();
		}

		public ICommand PauseRegistrationCommand { get; }

		private async void PauseRegistration()
		{
			_appLog.LogEvent("PauseRegistration", Planning.ReferenceGuid, null, true);

			// The pause time comes from TimeManager; AddPauseResume records it with a location
			// only for check-in/out plannings, and then the registration is saved and an upload
			// job posted.
			var pauseTime = TimeManager.PauseRegistration();

			await AddPauseResume(pauseTime, TimeActionEnum.Pause);

			await SaveRegistration();
			await UpdateTimeRegistration();
		}

		/// <summary>
		/// Blocks a start while another registration not covering this planning started today, has
		/// no end time and is not paused. Example: planning B started at 08:00 today and is still
		/// running, so starting A is refused. If B is paused, or started on an earlier day, A may
		/// start.
		/// </summary>
		private async Task<bool> GuardStartRegistration()
		{
			var executions = await _executionStore.Load();
			if (executions.Any(x =>
				!x.PlanningGuids.Contains(Planning.ReferenceGuid) &&
				x.StartExecution.WorkStartTime != null && x.StartExecution.WorkStartTime.Value.Date == DateTime.Today &&
				x.StopExecution.WorkEndTime == null && x.WorkPauseStartTime == null)) //Concurrent Planning (must be done before doing anything else)
			{
				MessagingCenter.Instance.Send(new SimpleNotificationMessage("NOCONCURRENTPLANNING_NOTIFICATION"), "Notifications");
				return false;
			}

			return true;
		}

		private async Task SaveRegistration()
		{
			// The match joins the GUIDs in stored order, so ["a","b"] and ["b","a"] count as
			// different registrations.
			var storedExecution = (await _executionStore.Load()).FirstOrDefault(x => string.Join(";", x.PlanningGuids) == string.Join(";", Registration.PlanningGuids));
			if (storedExecution != null)
			{
				// Sync flags are taken from the stored copy so that overwriting it below does not
				// reset flags already set in the store.
				Registration.StartExecution.IsSynced = storedExecution.StartExecution.IsSynced;
				Registration.StopExecution.IsSynced = storedExecution.StopExecution.IsSynced;
				Registration.ConfirmPlanningSynchronized.IsSynced = storedExecution.ConfirmPlanningSynchronized.IsSynced;
				// A null stored list counts as empty; pause and resume entries are paired by
				// action and exact time, and unmatched in-memory entries keep their own flag.
				foreach (var storedPauseResume in storedExecution.PauseResumeExecution ?? new List<PauseResumeWorkExecutionRegistration>())
				{
					var pauseResume = Registration.PauseResumeExecution?.FirstOrDefault(pr => pr.Action == storedPauseResume.Action && pr.Time == storedPauseResume.Time);
					if (pauseResume != null)
					{
						pauseResume.IsSynced = storedPauseResume.IsSynced;
					}
				}
				// Photos and signatures are paired by question, identifier and answer, so an
				// uploaded answer is not sent again.
				var storedComplexItems = storedExecution.StartExecution.ComplexFeedbackItems.Concat(storedExecution.StopExecution.ComplexFeedbackItems).ToList();
				foreach (var complexItem in Registration.StartExecution.ComplexFeedbackItems.Concat(Registration.StopExecution.ComplexFeedbackItems))
				{
					var storedComplexItem = storedComplexItems.FirstOrDefault(fbi => fbi.FeedbackItemGuid == complexItem.FeedbackItemGuid && fbi.UniqueIdentifier == complexItem.UniqueIdentifier && fbi.Value == complexItem.Value);
					if (storedComplexItem != null)
					{
						complexItem.IsSynced = storedComplexItem.IsSynced;
					}
				}
			}
			// The key selector uses the same ";" join as the lookup above, so the stored entry for
			// these GUIDs is replaced or a new one added.
			await _executionStore.Update(Registration, x => string.Join(";", x.PlanningGuids)); //Add/update
		}

		#endregion

		public bool HasStartDate => Planning.StartTime != null;
		public bool HasEndDate => Planning.EndTime != null;

		/// <summary>
		/// A duration is shown only when the planning has neither a start time nor an end time.
		/// </summary>
		public bool HasDuration => Planning.Duration != null && !HasStartDate && !HasEndDate;

		/// <summary>
		/// Returns an empty string without a duration; otherwise the localized format string
		/// receives Duration.Value.
		/// </summary>
		public string Duration
		{
			get
			{
				// ReSharper disable once PossibleInvalidOperationException
				return Planning.Duration == null ? "" : string.Format(Localizations["Planning_Duration_Format"], Planning.Duration.Value);
			}
		}

		public bool IsNormalTask => Planning.Kind == ContractTaskKindEnum.Planned;

		public bool HasWorkInstructions => !string.IsNullOrWhiteSpace(Planning.WorkInstructions);

		public bool HasSafetyInstructions => !string.IsNullOrWhiteSpace(Planning.SafetyInstructions);

		public string WorkInstructions => Planning.WorkInstructions;

		public string SafetyInstructions => Planning.SafetyInstructions;

		public bool HasImportantDocuments => ImportantDocuments?.Any() == true;

		public List<Attachment> ImportantDocuments => Planning.ImportantDocuments;

		public List<LocationContact> LocationContacts => Planning.LocationContacts;

		public bool HasAssignedEmployees => AssignedEmployees?.Any() == true;

		public List<AssignedResource> AssignedEmployees => Planning.AssignedEmployees;

		public bool HasAssignedVehicles => AssignedVehicles?.Any() == true;

		public List<AssignedResource> AssignedVehicles => Planning.AssignedVehicles;

		public bool HasAssignedMaterials => AssignedMaterials?.Any() == true;

		public List<AssignedResource> AssignedMaterials => Planning.AssignedMaterials;

		/// <summary>
		/// Whether or not pausing the Timespan is allowed.
		/// </summary>
		public bool AllowedToPause
		{
			get => _allowedToPause;
			set
			{
				if (_allowedToPause == value)
				{
					return;
				}

				_allowedToPause = value;
				OnPropertyChanged(nameof(AllowedToPause));
			}
		}

		public double? Distance { get; }

		/// <summary>
		/// Example: a configured 0 gives 0.5, while 0.2 stays 0.2.
		/// </summary>
		public double GpsTolerance => _gpsTolerance != 0 ? _gpsTolerance : 0.5;

		/// <summary>
		/// The Location name determined by the GPS-API.
		/// It corresponds to the reverse geocoding availeble from that API.
		/// </summary>
		public string LocationName
		{
			get => _locationName;
			set
			{
				if (string.Equals(_locationName, value, StringComparison.Ordinal))
				{
					return;
				}

				_locationName = value;

				OnPropertyChanged(nameof(LocationName));
			}
		}

		public bool HasRemarks => !string.IsNullOrWhiteSpace(Planning.Remarks);
		public string Remarks => Planning.Remarks;

		public DateTime Date => Planning.Date;

		/// <summary>
		/// Gives the full weekday name in the given culture, then a two-digit day and month; "/"
		/// prints that culture's date separator.
		/// </summary>
		public string FormattedDate => Planning.Date.ToString("dddd dd/MM", _currentCultureInfoName);

		public bool HasStartTime => Planning.StartTime != null;

		public TimeSpan? StartTime => Planning.StartTime;

		public bool HasEndTime => Planning.EndTime != null;

		public TimeSpan? EndTime => Planning.EndTime;

		public string TaskDescription => Planning.TaskDescription;

		public bool ShowCustomerHQInformation { get; }
		public bool ShowContactsInformation { get; }

		public string CustomerName => Planning.CustomerName;
		public LocationAddress CustomerAddress { get; }

		public string LocationLatitude => Planning.LocationLatitude;
		public string LocationLongitude => Planning.LocationLongitude;
		public string LocationStreet => Planning.LocationStreet;
		public string LocationStreetNumber => Planning.LocationStreetNumber;
		public string LocationPostalCode => Planning.LocationPostalCode;
		public string LocationCity => Planning.LocationCity;
		
		public LocationAddress Address { get; }

		public bool HasNextVisit => Planning.NextVisitDate != null;
		public DateTime? NextVisitDate => Planning.NextVisitDate;
		public string NextVisitDescription => Planning.NextVisitDescription;

		public bool CanSendNotification => Planning.CanSendNotification;

		public string ReferenceGuid => Planning.ReferenceGuid;

		/// <summary>
		/// Checks only the text for the current language, so an empty translation hides the
		/// frequency even if another language has one.
		/// </summary>
		public bool HasFrequency => !string.IsNullOrEmpty(Frequency);

		public string Frequency
		{
			get
			{
				// Selects by two-letter language: "nl-BE" gives FrequencyNL, "fr-FR" FrequencyFR,
				// and anything else, such as "de-DE", FrequencyEN.
				return _currentCultureInfoName.TwoLetterISOLanguageName switch
				{
					"nl" => Planning.FrequencyNL,
					"fr" => Planning.FrequencyFR,
					_ => Planning.FrequencyEN,
				};
			}
		}

		/// <summary>
		/// A null registration counts as synced.
		/// </summary>
		public bool IsSynced => Registration?.IsSynced ?? true;

		public bool IsNotSynced => !IsSynced;

		public DateTime? WorkStartTime
		{
			// The registration's time wins over the planning's. The setter compares against this
			// combined value, so assigning the time the planning already reports writes nothing to
			// the registration.
			get => Registration.StartExecution.WorkStartTime ?? Planning.WorkStartTime;
			set
			{
				if (WorkStartTime == value)
				{
					return;
				}

				Registration.StartExecution.WorkStartTime = value;
				OnPropertyChanged(nameof(WorkStartTime));
			}
		}

		public DateTime? WorkEndTime
		{
			// Same fallback and comparison as WorkStartTime, using the stop execution's end time.
			get => Registration.StopExecution.WorkEndTime ?? Planning.WorkEndTime;
			set
			{
				if (WorkEndTime == value)
				{
					return;
				}

				Registration.StopExecution.WorkEndTime = value;
				OnPropertyChanged(nameof(WorkEndTime));
			}
		}

		public DateTime? WorkPauseStartTime
		{
			get => Registration.WorkPauseStartTime;
			set
			{
				if (WorkPauseStartTime == value)
				{
					return;
				}

				Registration.WorkPauseStartTime = value;
				OnPropertyChanged(nameof(WorkPauseStartTime));
			}
		}

		public TimeSpan WorkPauseTotalTime
		{
			get => Registration.WorkPauseTotalTime;
			set
			{
				if (WorkPauseTotalTime == value)
				{
					return;
				}

				Registration.WorkPauseTotalTime = value;
				OnPropertyChanged(nameof(WorkPauseTotalTime));
			}
		}

		/// <summary>
		/// Plannings without check-in and check-out get no entry, though callers still save. The
		/// list is created on first use, and each entry carries the device location fetched at that
		/// moment.
		/// </summary>
		public async Task AddPauseResume(DateTime time, TimeActionEnum action)
		{
			if (!Planning.HasCheckInAndOut)
			{
				return;
			}

			if (Registration.PauseResumeExecution == null)
			{
				Registration.PauseResumeExecution = new List<PauseResumeWorkExecutionRegistration>();
			}

			var pauseResume = new PauseResumeWorkExecutionRegistration
			{
				Action = action,
				Time = time,
				Location = await _locationManager.GetCurrentLocation(ShowAcquiringLocationMessage, HideAcquiringLocationMessage)
			};

			Registration.PauseResumeExecution.Add(pauseResume);
		}

		/// <summary>
		/// Clears notifications and queues an "ExecutionUpload" job whose argument is the joined
		/// planning GUIDs. Raising change for Registration, TimeManager and both sync properties
		/// makes bindings read the new state.
		/// </summary>
		public Task UpdateTimeRegistration()
		{
			MessagingCenter.Instance.Send(new SimpleNotificationMessage("CLEAR"), "Notifications");
			MessagingCenter.Instance.Send(new JobMessage("ExecutionUpload") { Arguments = string.Join(";", Registration.PlanningGuids) }, "BackgroundSynchronization");
			OnPropertyChanged(nameof(Registration));
			OnPropertyChanged(nameof(TimeManager));
			OnPropertyChanged(nameof(IsNotSynced));
			OnPropertyChanged(nameof(IsSynced));

			return Task.CompletedTask;
		}

		private static void CallNumber(object phoneNumber)
		{
			// The argument's text is put after "tel:", and only a string that parses as an
			// absolute URI is handed to the Essentials Launcher; otherwise nothing happens.
			if (Uri.TryCreate($"tel:{phoneNumber}", UriKind.Absolute, out var uri))
			{
				Launcher.OpenAsync(uri);
			}
		}

		public void SetShowNotificationAction(Action<SimpleNotificationMessage> showNotificationAction)
		{
			_showNotification = showNotificationAction;
		}

		public void ShowNotification(SimpleNotificationMessage msg)
		{
			_showNotification?.Invoke(msg);
		}

		/// <summary>
		/// Reads the stored app state; any product type on the last login token other than Employee
		/// counts as flex.
		/// </summary>
		public async Task<bool> IsFlex()
		{
			var appState = await _appStateStore.Load();
			return appState.LastKnownLoginState.Token.ProductType != ProductTypeEnum.Employee;
		}
	}

	/// <summary>
	/// Holds the two display lines the constructor builds for the location and customer addresses.
	/// </summary>
	public class LocationAddress
	{
		public string StreetAndNumber { get; set; }
		public string PostalCodeAndCity { get; set; }
	}
}
