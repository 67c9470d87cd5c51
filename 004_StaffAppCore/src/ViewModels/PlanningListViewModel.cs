/*
 * Builds the planning list screen. It joins stored plannings with stored execution registrations
 * by a key made of the planning GUIDs, and it tags each row with its distance from the device's
 * current location. A full reload happens on appearing (at most once a minute), on each change to
 * Filter and on a "PLANNING_SYNCED" notification. An "EXECUTION_SYNCED" notification only swaps
 * registrations into the existing rows. Choosing a row creates a detail view model. In the
 * two-column layout the detail view model is watched for property changes, and otherwise it is
 * shown as a pushed phone page. OnInitializing must run first, because it sets the configuration,
 * app state, culture and "today" text used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

using StaffApp.Core.Helpers;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using StaffApp.Core.Views;

using Syncfusion.ListView.XForms;

using Unity;

using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
	public class PlanningListViewModel : BasicNavigationViewModel
	{
		/// <summary>
		/// Sliding window of recent LoadPlanningList calls, with their source and time, that
		/// LogLoadPlanningList uses to detect bursts of reloads.
		/// </summary>
		private readonly Queue<(string Source, DateTime CallTime)> _loadPlanningListHistory
			= new Queue<(string, DateTime)>();

		private readonly IStore<ConfigurationRules> _configurationStore;
		private readonly IStore<List<Planning>> _planningStore;
		private readonly IStore<List<ExecutionRegistration>> _executionStore;
		private readonly IStore<AppState> _appStateStore;
		private AppState _appState;
		private readonly ILocationManager _locationManager;
		private readonly IAppLog _appLog;
		private CultureInfo _culture;
		private string _today;
		private readonly IDistanceCalculator _distanceCalculator;
		/// <summary>
		/// Earliest time at which OnAppearing may reload again. Only OnAppearing checks it, so
		/// notification and filter reloads are never held back.
		/// </summary>
		private DateTime nextExecutionTime;
		/// <summary>
		/// Set when a burst has been logged. For the next 60 minutes LogLoadPlanningList neither
		/// records nor logs anything.
		/// </summary>
		private DateTime? _lastLoadPlanningListLogSent;

		private ConfigurationRules _configuration;

		public PlanningListViewModel()
		{
			_distanceCalculator = UnityConfig.Container.Resolve<IDistanceCalculator>();
			_locationManager = UnityConfig.Container.Resolve<ILocationManager>();
			var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
			_configurationStore = storageFactory.GetItemStore<ConfigurationRules>();
			_planningStore = storageFactory.GetListStore<Planning>();
			_executionStore = storageFactory.GetListStore<ExecutionRegistration>();
			_appStateStore = storageFactory.GetItemStore<AppState>(true);

			_appLog = UnityConfig.Container.Resolve<IAppLog>();
			PlanningList = new ObservableCollection<PlanningListItemViewModel>();

			// Refresh does not reload the list itself. It asks background synchronization to
			// download plannings, and the list follows when a "PLANNING_SYNCED" notification
			// arrives while the page is shown. IsRefreshing is cleared at once so the
			// pull-to-refresh indicator stops.
			RefreshListCommand = new Command(() =>
			{
				Xamarin.Forms.MessagingCenter.Instance.Send(new JobMessage("PlanningDownload"), "BackgroundSynchronization");
				IsRefreshing = false;
			});

			ListViewSelectionChangedCommand = new Command<ItemSelectionChangedEventArgs>(lv =>
			{
				// Uses the first newly selected item. When nothing was added, or the item is not a
				// row view model, the detail view model is cleared.
				UpdateDetailViewModel(lv.AddedItems.FirstOrDefault() as PlanningListItemViewModel);
			});

			ListViewItemTappedCommand = new Command<ItemTappedEventArgs>(lv =>
			{
				if (lv.ItemData is PlanningListItemViewModel planningListItemViewModel)
				{
					// Builds a new detail view model on every tap. This is what lets a phone
					// reopen the detail page for a row that is already selected.
					UpdateDetailViewModel(planningListItemViewModel);
				}
			});

			DayTimeRegistrationViewModel = new DayTimeRegistrationViewModel(this);
		}

		protected override async Task OnInitializing()
		{
			_configuration = await _configurationStore.Load();
			IsDayTimeRegistrationEnabled = _configuration?.HasDayTimeRegistrationEnabled ?? false;
			if (IsDayTimeRegistrationEnabled)
			{
				await DayTimeRegistrationViewModel.Initialize();
			}

			_appState = await _appStateStore.Load();
			// Falls back to the "nl" culture when there is no stored app state or it has no
			// culture name.
			_culture = new CultureInfo(_appState?.CultureName ?? "nl");
			// Lower-cased once here and handed to every row view model.
			_today = Localizations["PlanningList_Today"].ToLowerInvariant();
			// Makes the first OnAppearing load the list at once.
			nextExecutionTime = DateTime.Now;
		}

		protected override void OnDestroy()
		{
		}

		protected override async Task OnAppearing()
		{
			if (IsDayTimeRegistrationEnabled)
			{
				await DayTimeRegistrationViewModel.Activate();
			}

			Xamarin.Forms.MessagingCenter.Instance.Subscribe<SimpleNotificationMessage>(
				this,
				"Notifications",
				HandleNotification);

			// Throttles reloads from appearing. For example, returning from a detail page 30
			// seconds after a load shows the current list without reloading.
			if (nextExecutionTime <= DateTime.Now)
			{
				nextExecutionTime = DateTime.Now + TimeSpan.FromMinutes(1);
				// LoadPlanningList reads SelectedModel synchronously, so the previous selection is
				// captured before the next statement clears it. That selection is restored if the
				// reloaded list differs from the current one.
				LoadPlanningList("OnAppearing");
			}

			SelectedModel = null;
		}

		protected override async Task OnDisappearing()
		{
			// Notifications are handled only while the page is visible. Syncs that finish while it
			// is hidden are caught by the next appearing reload once the one-minute throttle
			// allows it.
			Xamarin.Forms.MessagingCenter.Instance.Unsubscribe<SimpleNotificationMessage>(this, "Notifications");

			if (IsDayTimeRegistrationEnabled)
			{
				await DayTimeRegistrationViewModel.Deactivate();
			}
		}

		private void HandleNotification(SimpleNotificationMessage msg)
		{
			if (msg.Subject == "PLANNING_SYNCED")
			{
				LoadPlanningList("HandleNotification");
			}

			if (msg.Subject == "EXECUTION_SYNCED")
			{
				// Refreshes only the registrations of the existing rows, without rebuilding the
				// list.
				LoadExecutionInformation();
			}
		}

		public ICommand RefreshListCommand { get; }
		public ICommand ListViewSelectionChangedCommand { get; }
		public ICommand ListViewItemTappedCommand { get; }
		public bool HasSelectedModel => SelectedModel != null;

		private bool _isDayTimeRegistrationEnabled;
		public bool IsDayTimeRegistrationEnabled
		{
			get => _isDayTimeRegistrationEnabled;
			set
			{
				if (_isDayTimeRegistrationEnabled == value)
				{
					return;
				}

				_isDayTimeRegistrationEnabled = value;
				OnPropertyChanged();
			}
		}

		private bool _isRefreshing;

		public bool IsRefreshing
		{
			get => _isRefreshing;
			set
			{
				if (_isRefreshing == value)
				{
					return;
				}

				_isRefreshing = value;
				OnPropertyChanged();
			}
		}

		private DayTimeRegistrationViewModel _dayTimeRegistrationViewModel;

		public DayTimeRegistrationViewModel DayTimeRegistrationViewModel
		{
			get => _dayTimeRegistrationViewModel;
			set
			{
				if (Equals(_dayTimeRegistrationViewModel, value))
				{
					return;
				}

				_dayTimeRegistrationViewModel = value;
				OnPropertyChanged();
			}
		}

		private ListLayoutEnum _listLayout;

		public ListLayoutEnum ListLayout
		{
			get => _listLayout;
			set
			{
				if (_listLayout == value)
				{
					return;
				}
				_listLayout = value;
				OnPropertyChanged();
			}
		}

		private string _filter;

		public string Filter
		{
			get => _filter;
			set
			{
				if (_filter != value)
				{
					_filter = value;
					OnPropertyChanged();
					// Reloads on every change. The filter itself only applies from three
					// characters, so going from three characters to two reloads the unfiltered
					// list.
					LoadPlanningList("Filter");
				}
			}
		}

		private PlanningListItemViewModel _selectedModel;

		public PlanningListItemViewModel SelectedModel
		{
			get => _selectedModel;
			set
			{
				if (Equals(_selectedModel, value))
				{
					return;
				}

				_selectedModel = value;
				// HasSelectedModel is computed from SelectedModel, so its change must be announced
				// too.
				OnPropertyChanged(nameof(HasSelectedModel));
				OnPropertyChanged();
			}
		}

		private void UpdateDetailViewModel(PlanningListItemViewModel listItem)
		{
			// A missing row or a row without a Model clears the detail. Otherwise a new detail
			// view model gets the configuration and culture loaded in OnInitializing.
			DetailViewModel = listItem?.Model == null ?
				null :
				new PlanningDetailViewModel(listItem, _configuration, _culture);
		}

		private PlanningDetailViewModel _detailViewModel;

		public PlanningDetailViewModel DetailViewModel
		{
			get => _detailViewModel;
			set
			{
				if (Equals(_detailViewModel, value))
				{
					return;
				}

				// The old value is kept so OnDetailViewModelChanged can move event subscriptions
				// from the old detail to the new one.
				var before = DetailViewModel;
				_detailViewModel = value;
				var after = DetailViewModel;
				OnDetailViewModelChanged(before, after);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Reads _appState.Layout, which is set in OnInitializing. In two columns the selected row
		/// is refreshed whenever the side-by-side detail changes a property. On a phone the detail
		/// is wrapped in its own page, and after that page closes the detail is destroyed and the
		/// selected row is refreshed once.
		/// </summary>
		public async void OnDetailViewModelChanged(object before, object after)
		{
			var beforePlanningDetailViewModel = before as PlanningDetailViewModel;
			var afterPlanningDetailViewModel = after as PlanningDetailViewModel;

			if (_appState.Layout == LayoutEnum.TwoColumn)
			{
				if (beforePlanningDetailViewModel != null)
				{
					beforePlanningDetailViewModel.PropertyChanged -= PlanningDetail_PropertyChanged;
				}

				if (afterPlanningDetailViewModel != null)
				{
					afterPlanningDetailViewModel.PropertyChanged += PlanningDetail_PropertyChanged;
				}

				return;
			}
			

			// Phone
			if (afterPlanningDetailViewModel != null)
			{
				// Details View Model
				var planningDetailViewModel = new PhonePlanningDetailViewModel(afterPlanningDetailViewModel);

				// Details View
				var view = ViewFactory.CreateView<PhonePlanningDetail>(planningDetailViewModel);

				await Navigation.PushAsync(view);

				// Completes only when the pushed page closes, so the cleanup below runs after the
				// user leaves the detail page.
				await Navigation.WaitForClose(view);

				afterPlanningDetailViewModel.Destroy();

				SelectedModel?.UpdateProperties();
			}
		}

		private void PlanningDetail_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			SelectedModel?.UpdateProperties();
		}

		private ObservableCollection<PlanningListItemViewModel> _planningList;

		public ObservableCollection<PlanningListItemViewModel> PlanningList
		{
			get => _planningList;
			set
			{
				if (Equals(_planningList, value))
				{
					return;
				}

				_planningList = value;
				OnPropertyChanged();
			}
		}

		private void UpdateListWithDistance(Coordinates positionCoordinates)
		{
			// Recomputes the distance of every current row against the given position.
			foreach (var planning in PlanningList)
			{
				planning.Distance = GetDistance(planning.LocationLatitude, planning.LocationLongitude, positionCoordinates);
			}
		}

		private double? GetDistance(string locationLatitude, string locationLongitude, Coordinates coordinates)
		{
			// Without a known position a row's distance is null instead of a computed value.
			if (coordinates.IsEmpty())
			{
				return null;
			}

			var locationCoordinates = Coordinates.Parse(locationLatitude, locationLongitude);
			return _distanceCalculator.GetDistance(coordinates, locationCoordinates);
		}

		/// <summary>
		/// Logs bursts of reloads. For example, ten calls within one minute send a single
		/// "LoadPlanningList" event listing the ten sources and empty the window, and tracking then
		/// pauses for an hour.
		/// </summary>
		private void LogLoadPlanningList(string source)
		{
			var maxCallsInPeriod = 10;
			var checkPeriod = TimeSpan.FromMinutes(1);
			var sleepTimeAfterError = TimeSpan.FromMinutes(60);

			var now = DateTime.Now;
			if (_lastLoadPlanningListLogSent.HasValue && (_lastLoadPlanningListLogSent + sleepTimeAfterError > now))
			{
				return;
			}

			_loadPlanningListHistory.Enqueue((source, now));

			// Drops calls older than one minute after adding the new one, so the count covers only
			// the last minute including this call.
			while (_loadPlanningListHistory.Count > 0 && _loadPlanningListHistory.Peek().CallTime + checkPeriod < now)
			{
				_loadPlanningListHistory.Dequeue();
			}

			if (_loadPlanningListHistory.Count >= maxCallsInPeriod)
			{
				_lastLoadPlanningListLogSent = now;

				var sources = _loadPlanningListHistory.Select(log => log.Source).ToList();

				_appLog.LogEvent("LoadPlanningList", string.Join(",", sources));

				_loadPlanningListHistory.Clear();
			}
		}

		private bool IsEqual(ObservableCollection<PlanningListItemViewModel> a, ObservableCollection<PlanningListItemViewModel> b)
		{
			// True only when both lists have the same count and, in the same order, each pair of
			// rows is equal under the row comparer.
			return a.SequenceEqual(b, new PlanningListItemViewModel.EqualityComparer());
		}

		private void LoadPlanningList(string source)
		{
			LogLoadPlanningList(source);

			// Captured before the asynchronous loads so the same planning can be selected again in
			// the rebuilt list.
			var selectedGuid = SelectedModel?.Model.ReferenceGuid;

			_executionStore.Load(async registrations =>
			{
				// Keys are the registration's GUIDs joined with ";" in stored order. Row keys use
				// sorted GUIDs, so a registration matches only if its GUIDs are stored sorted. Two
				// registrations with the same key make ToDictionary throw.
				var lookup = registrations.ToDictionary(r => string.Join(";", r.PlanningGuids), r => r);

				Coordinates location = await _locationManager.GetCurrentLocation();

				_planningStore.Load(p =>
				{
					var plannings = p.ToDictionary(pi => pi.ReferenceGuid, pi => pi);

					IEnumerable<Planning> planningEnumerable = p;
					// Matching is a case-insensitive substring search over customer name, task
					// description, address and location name.
					if (!string.IsNullOrEmpty(Filter) && Filter.Length >= 3)
					{
						var lowerFilter = Filter.ToLower();
						planningEnumerable = planningEnumerable.Where(pl => 
							pl.CustomerName.ToLower().Contains(lowerFilter) || 
							pl.TaskDescription.ToLower().Contains(lowerFilter) ||
							pl.LocationAddress.ToLower().Contains(lowerFilter) ||
							pl.LocationName.ToLower().Contains(lowerFilter)
						);
					}

					var planninglist = planningEnumerable.Select(x =>
							CreateItemViewModel(x, plannings, lookup, location))
						.ToObservableCollection();

					// When the rebuilt rows equal the current ones nothing is replaced, so
					// selection and detail are left alone.
					if (IsEqual(planninglist, PlanningList))
					{
						return;
					}

					// Bound properties are replaced on the UI thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						PlanningList = planninglist;

						if (!string.IsNullOrEmpty(selectedGuid))
						{
							// If the previously selected planning is no longer in the list, the
							// selection becomes null.
							SelectedModel = PlanningList.FirstOrDefault(x => x.Model.ReferenceGuid == selectedGuid);
						}
						else
						{
							SelectedModel = PlanningList.FirstOrDefault();
						}

						// The details beside the list follow the reloaded row of their planning,
						// whose registration is the stored one.
						if (_appState is { Layout: LayoutEnum.TwoColumn } && DetailViewModel?.Planning.ReferenceGuid == SelectedModel?.Model.ReferenceGuid)
						{
							UpdateDetailViewModel(SelectedModel);
						}
					});
				});
			});
		}

		private PlanningListItemViewModel CreateItemViewModel(
			Planning planning,
			Dictionary<string, Planning> planningDictionary,
			Dictionary<string, ExecutionRegistration> registrations,
			Coordinates location)
		{
			// A grouped planning with GUIDs "b" and "a" gets the key "a;b", and an ungrouped
			// planning "x" gets the key "x".
			var key = string.Join(";", planning.ReferenceGuidsInGroup.Any() ?
				planning.ReferenceGuidsInGroup.OrderBy(x => x).ToArray() :
				new[] { planning.ReferenceGuid });

			if (registrations.TryGetValue(key, out var reg))
			{
				return new PlanningListItemViewModel(planning, Localizations, _culture, _today)
				{
					Registration = reg,
					Distance = GetDistance(planning.LocationLatitude, planning.LocationLongitude, location)
				};
			}

			// Without a stored registration the row gets a new, empty one. It carries the same
			// sorted GUIDs and an empty resource list, so later code always finds a registration
			// on each row.
			var itemVm = new PlanningListItemViewModel(planning, Localizations, _culture, _today)
			{
				Registration = new ExecutionRegistration
				{
					PlanningGuids = planning.ReferenceGuidsInGroup.Any() ? planning.ReferenceGuidsInGroup.OrderBy(x => x).ToArray() : new[] { planning.ReferenceGuid },
					StopExecution = new StopWorkExecutionRegistration()
					{
						Resources = new List<ResourceExecutionRegistration>()
					}
				},
				Distance = GetDistance(planning.LocationLatitude, planning.LocationLongitude, location)
			};

			return itemVm;
		}

		private void LoadExecutionInformation()
		{
			_executionStore.Load(registrations =>
			{
				var lookup = registrations.ToDictionary(r => string.Join(";", r.PlanningGuids), r => r);

				// Rows whose key has no stored registration keep the registration they already
				// have.
				foreach (var item in PlanningList)
				{

					var key = string.Join(";", item.Model.ReferenceGuidsInGroup.Any() ?
						item.Model.ReferenceGuidsInGroup.OrderBy(x => x).ToArray() :
						new[] { item.Model.ReferenceGuid });

					if (lookup.TryGetValue(key, out var reg))
					{
						item.Registration = reg;
					}
				}
			});
		}
	}
}
