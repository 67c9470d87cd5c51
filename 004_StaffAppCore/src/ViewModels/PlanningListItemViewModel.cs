/*
 * Wraps one Planning record for a list row and turns its date, times, location and task kind into
 * display strings. It uses a localization dictionary, a culture and a "today" string supplied at
 * construction. An ExecutionRegistration can be attached later. While it is present, its start and
 * stop times take precedence over the model's, and setting it raises change notices for every
 * property derived from it. The nested comparer counts two rows as equal when all their displayed
 * values match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
	public class PlanningListItemViewModel : NotifyPropertyChangedBase
	{
		private readonly DefaultValueDictionary<string, string> _localizations;
		private CultureInfo _culture;
		private string _today;

		public PlanningListItemViewModel(Planning model, DefaultValueDictionary<string, string> localizations, CultureInfo culture, string today)
		{
			Model = model;
			_localizations = localizations;
			_culture = culture;
			_today = today;
		}

		public DateTime PlannedDate => Model.Date.Date;

		public string DisplayPlannedDate
			=> PlannedDate.ToDisplayDate(_today, _culture.DateTimeFormat);

		public Planning Model { get; }

		private ExecutionRegistration _registration;
		
		public ExecutionRegistration Registration
		{
			get { return _registration; }
			set
			{
				// Setting an equal registration again returns early, so no notices are raised.
				if (Equals(_registration, value))
				{
					return;
				}

				_registration = value;
				// Every property that reads Registration is notified before Registration itself,
				// so bound views re-read the derived values.
				OnPropertyChanged(nameof(WorkStartTime));
				OnPropertyChanged(nameof(IsInProgress));
				OnPropertyChanged(nameof(IsNotSynced));
				OnPropertyChanged(nameof(WorkEndTime));
				OnPropertyChanged(nameof(FinishedStatusColor));
				OnPropertyChanged(nameof(IsSynced));
				OnPropertyChanged(nameof(Registration));
			}
		}

		/// <summary>
		/// The registration's start time wins; with no registration or no StartExecution, the
		/// model's start time is used.
		/// </summary>
		public DateTime? WorkStartTime
			=> Registration?.StartExecution?.WorkStartTime ?? Model?.WorkStartTime;

		public DateTime? WorkEndTime
			=> Registration?.StopExecution?.WorkEndTime ?? Model?.WorkEndTime;

		public bool IsSynced => Registration.IsSynced;

		/// <summary>
		/// A row is in progress when it has started but not ended; for example, a start of 08:00
		/// with no end yields true.
		/// </summary>
		public bool IsInProgress => WorkStartTime.HasValue && !WorkEndTime.HasValue;

		/// <summary>
		/// True only when the row is neither synced nor in progress.
		/// </summary>
		public bool IsNotSynced => !(IsSynced || IsInProgress);

		/// <summary>
		/// Any row with an end time gets a fixed RGB color; all others stay transparent.
		/// </summary>
		public Color FinishedStatusColor => WorkEndTime.HasValue ? Color.FromRgb(0, 150, 136) : Color.Transparent;

		public string LocationName
		{
			get
			{
				if (Model.Kind == ContractTaskKindEnum.Planned)
				{
					return Model.LocationName;
				}

				// The key joins the enum type name and the value name, so a Meeting kind gives
				// "ContractTaskKindEnum_Meeting".
				var key = Model.Kind.GetType().Name + "_" + Model.Kind.ToString();
				// Non-meeting special tasks show the task description after the label, while
				// meetings show the location name.
				if (Model.Kind != ContractTaskKindEnum.Meeting)
				{
					return _localizations[key] + ": " + Model.TaskDescription;
				}

				return _localizations[key] + ": " + Model.LocationName;
			}
		}

		/// <summary>
		/// Uses default number formatting with a " km" suffix, and is null when no distance is set.
		/// </summary>
		public string DistanceString => Distance.HasValue ? Distance + " km" : null;

		private double? _distance;
		public double? Distance
		{
			get { return _distance; }
			set
			{
				// Nullable Equals treats null and null as equal, so repeated identical values
				// raise no notices.
				if (_distance.Equals(value))
				{
					return;
				}

				_distance = value;
				OnPropertyChanged(nameof(DistanceString));
				OnPropertyChanged(nameof(Distance));
			}
		}

		public string PlanningTime
		{
			get
			{
				string endtime = "Planning_End";
				string starttime = "Planning_Start";

				// A TimeSpan of 7:05 formats as "07:05".
				var displayStartTime = Model.StartTime?.ToString(@"hh\:mm");
				var displayEndTime = Model.EndTime?.ToString(@"hh\:mm");

				// With both times the result is "start - end". With one time it is a labelled
				// single time. With neither, it falls back to the duration, or null when there is
				// none.
				if (displayStartTime != null)
				{
					if (displayEndTime == null)
					{
						return _localizations[starttime] + ": " + displayStartTime;
					}

					return displayStartTime + " - " + displayEndTime;
				}

				if (displayEndTime != null)
				{
					return _localizations[endtime] + ": " + displayEndTime;
				}

				if (!Model.Duration.HasValue)
				{
					return null;
				}

				// The duration value is inserted into a localized format string.
				return _localizations["Planning_Duration"] + " : " + string.Format(_localizations["Planning_Duration_Format"], Model.Duration.Value);
			}
		}

		/// <summary>
		/// Unlike LocationCity, this falls back to an empty string when the title-cased city is
		/// null.
		/// </summary>
		public string LocationStreetAndCity => Model.LocationCity.ToTitleCase() ?? "";

		public string Remarks => Model.Remarks;

		public bool IsNormalTask => Model.Kind == ContractTaskKindEnum.Planned;

		public string LocationCity => Model.LocationCity.ToTitleCase();

		public TimeSpan? StartTime => Model.StartTime;

		public int SequenceNumber => Model.SequenceNumber;

		public string LocationLatitude => Model.LocationLatitude;

		public string LocationLongitude => Model.LocationLongitude;

		/// <summary>
		/// True only when the group list exists and has at least one entry.
		/// </summary>
		public bool IsGrouped => Model.ReferenceGuidsInGroup?.Any() == true;

		/// <summary>
		/// Most properties read Model directly and raise nothing themselves, so this forces bound
		/// views to re-read everything.
		/// </summary>
		public void UpdateProperties() => OnAllPropertiesChanged();

		public class EqualityComparer : IEqualityComparer<PlanningListItemViewModel>
		{
			/// <summary>
			/// The result depends on the current registration, distance and localizations, not only
			/// on the model.
			/// </summary>
			public bool Equals(PlanningListItemViewModel x, PlanningListItemViewModel y)
			{
				var eq = x.DisplayPlannedDate == y.DisplayPlannedDate &&
				         x.WorkStartTime == y.WorkStartTime &&
				         x.WorkEndTime == y.WorkEndTime &&
				         x.IsSynced == y.IsSynced &&
				         x.IsInProgress == y.IsInProgress &&
				         x.IsNotSynced == y.IsNotSynced &&
				         x.FinishedStatusColor == y.FinishedStatusColor &&
				         x.LocationName == y.LocationName &&
				         x.DistanceString == y.DistanceString &&
				         x.PlanningTime == y.PlanningTime &&
				         x.LocationStreetAndCity == y.LocationStreetAndCity &&
				         x.Remarks == y.Remarks &&
				         x.IsNormalTask == y.IsNormalTask &&
				         x.LocationCity == y.LocationCity &&
				         x.StartTime == y.StartTime &&
				         x.SequenceNumber == y.SequenceNumber &&
				         x.LocationLatitude == y.LocationLatitude &&
				         x.LocationLongitude == y.LocationLongitude &&
				         x.IsGrouped == y.IsGrouped;
				return eq;
			}

			/// <summary>
			/// Hashes the same properties that Equals compares, so equal rows get equal hashes.
			/// </summary>
			public int GetHashCode(PlanningListItemViewModel obj)
			{
				var hc = new System.HashCode();
				hc.Add(obj.DisplayPlannedDate);
				hc.Add(obj.WorkStartTime);
				hc.Add(obj.WorkEndTime);
				hc.Add(obj.IsSynced);
				hc.Add(obj.IsInProgress);
				hc.Add(obj.IsNotSynced);
				hc.Add(obj.FinishedStatusColor);
				hc.Add(obj.LocationName);
				hc.Add(obj.DistanceString);
				hc.Add(obj.PlanningTime);
				hc.Add(obj.LocationStreetAndCity);
				hc.Add(obj.Remarks);
				hc.Add(obj.IsNormalTask);
				hc.Add(obj.LocationCity);
				hc.Add(obj.StartTime);
				hc.Add(obj.SequenceNumber);
				hc.Add(obj.LocationLatitude);
				hc.Add(obj.LocationLongitude);
				hc.Add(obj.IsGrouped);
				return hc.ToHashCode();
			}
		}
	}
}
