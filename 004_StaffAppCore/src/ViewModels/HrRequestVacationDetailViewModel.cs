/*
 * Shows one vacation request as read-only details. The constructor builds two localized
 * part-of-day choices. OnInitializing, which needs Model set first, derives the page title,
 * whether the request is full-day or partial, the formatted start and end dates, the remarks flag
 * and a localized approval state. Each bindable property raises a change notification only when
 * its value actually differs.
 */
using Infrastructure.Shared.Enums;
using StaffApp.Core.Helpers;
using StaffApp.Core.Store;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace StaffApp.Core.ViewModels
{
    public class HrRequestVacationDetailViewModel : BasicViewModel
    {
		/// <summary>
		/// Held as fields so OnInitializing assigns the same instances that PartOfDayList contains,
		/// keeping PartOfDay one of the list's entries.
		/// </summary>
		private readonly PartOfDay _fullDayPart;
		private readonly PartOfDay _partialDayPart;

		public HrRequestVacationDetailViewModel()
        {
			_fullDayPart = new PartOfDay { DisplayText = Localizations["HrRequest_FullDay"], IsFullDay = true };
			_partialDayPart = new PartOfDay { DisplayText = Localizations["HrRequest_PartOfDay"], IsFullDay = false };

			PartOfDayList = new List<PartOfDay>
			{
				_fullDayPart,
				_partialDayPart
			};
		}

		protected override Task OnInitializing()
        {
			// Without a model nothing is derived, and the displayed properties keep whatever
			// values they had.
			if (Model == null)
				return Task.CompletedTask;

			if (Page != null)
			{
				Page.Title = $"{Model.UnavailableReasonDescription} {Model.StartDate:dd/MM/yyyy}";
			}

			// The request is partial when there is an end date and either the start has a time of
			// day or the end is not the last minute of its day. An end at 23:59 plus one minute
			// lands on the next date, so it is full-day. An end at 12:00 plus one minute stays on
			// the same date, so it is partial. A missing end date is always full-day.
			if (Model.EndDate != null && (Model.StartDate.Date != Model.StartDate || Model.EndDate.Value.AddMinutes(1).Date == Model.EndDate.Value.Date))
				PartOfDay = _partialDayPart;
			else
				PartOfDay = _fullDayPart;

			HasRemarks = !string.IsNullOrWhiteSpace(this.Model?.Remarks);

			// Full days show only dd/MM/yyyy, while partial days add HH:mm.
			StartDate = PartOfDay == null || Model == null ? null : (PartOfDay.IsFullDay ? $"{Model.StartDate:dd/MM/yyyy}" : $"{Model.StartDate:dd/MM/yyyy HH:mm}");
			// A null EndDate interpolates as an empty string, not as null.
			EndDate = PartOfDay == null || Model == null ? null : (PartOfDay.IsFullDay ? $"{Model.EndDate:dd/MM/yyyy}" : $"{Model.EndDate:dd/MM/yyyy HH:mm}");

			// The localization key is "HrRequestApprovalState_" followed by the approval state's
			// string form.
			ApprovalState = Model != null ? Localizations[$"{nameof(HrRequestApprovalState)}_{Model.ApprovalState}"] : null;

            return Task.CompletedTask;
        }

        private HrRequest _model;

        public HrRequest Model
        {
            get => _model;
            set
            {
                if (Equals(_model, value))
                    return;

                _model = value;
                OnPropertyChanged();
            }
        }

		private List<PartOfDay> _partOfDayList;
		public List<PartOfDay> PartOfDayList
		{
			get => _partOfDayList;
			set
			{
				if (Equals(_partOfDayList, value))
					return;

				_partOfDayList = value;
				OnPropertyChanged();
			}
		}

		private PartOfDay _partOfDay;
		public PartOfDay PartOfDay
		{
			get => _partOfDay;
			set
			{
				if (Equals(_partOfDay, value))
					return;

				_partOfDay = value;
				OnPropertyChanged();
			}
		}

		private string _startDate;
		public string StartDate
		{
			get => _startDate;
			set
			{
				if (string.Equals(_startDate, value))
					return;

				_startDate = value;
				OnPropertyChanged();
			}
		}

		private string _endDate;
		public string EndDate
		{
			get => _endDate;
			set
			{
				if (string.Equals(_endDate, value))
					return;

				_endDate = value;
				OnPropertyChanged();
			}
		}

		private bool _hasRemarks;
		public bool HasRemarks
		{
			get => _hasRemarks;
			set
			{
				if (_hasRemarks == value)
					return;

				_hasRemarks = value;
				OnPropertyChanged();
			}
		}

		private string _approvalState;
		public string ApprovalState
		{
			get => _approvalState;
			set
			{
				if (string.Equals(_approvalState, value))
					return;

				_approvalState = value;
				OnPropertyChanged();
			}
		}
	}
}
