/*
 * Defines the abstract base for approval items shown in lists. It holds the request data (person,
 * cost, dates, period, approval flags) and maps it onto the list element's display properties
 * through DateFormater. Title comes from the subclass's TypeAsClearName and InfoToTheRight from
 * AmountAsString. Subtitle comes from the names and SubtitleLineTwo from the date range.
 * AddExpensesDetail turns a DTO's expense details into DetailElement rows, and AdditonalInfos
 * builds label/value pairs for cost centre and dates. Subclasses override these members to change
 * what is shown.
 */
using System;
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.BusinessObjects.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
	public abstract class ToDoItem : StandardListElement
	{
		public string RowID { get; set; }
		public ToDoItemType Type { get; set; }
		public string FirstName { get; set; }
		public string Surname { get; set; }
		public double Cost { get; set; }
		public string Purpose { get; set; }
		public string Destination { get; set; }
		public string CostCentre { get; set; }
		public DateTime? DateFrom { get; set; }
		public DateTime? DateTo { get; set; }
		public DateTime? CreationDate { get; set; }
		public bool IsAcceptOrRefusePossible { get; set; } = true;
		public DateTime? Deadline { get; set; }
		public bool IsCommentNeededForRefuse { get; set; }
		public bool IsCommentNeededForAccept { get; set; }
		/// <summary>
		/// When not null, PeriodAsString reads indexes 0 and 1, so the array needs at least two
		/// entries.
		/// </summary>
		public DateTime[] PeriodAsArray { get; set; }
        /// <summary>
        /// AddExpensesDetail only appends to this list and never clears it, so each call adds
        /// another set of rows.
        /// </summary>
        public List<DetailElement> DetailElements { get; set; } = new List<DetailElement>();

        public void AddExpensesDetail(ToDoItemDTO dto)
        {
			dto.ExpenseDetails.ForEach(delegate (ExpenseDetail detail)
			{
				// Each row starts with the no-attachment icon, and its right-hand info is the
				// amount and currency joined by a space.
				var listElement = new DetailElement()
				{
					ImageSource = "Anhangnichtvorhanden.png",
					Title = detail.Text,
					Type = detail.ContentType,
					Subtitle = detail.Note,
					InfoToTheRight = detail.Amount + " " + detail.Currency
				};
				// Only DocumentNr "0" means no document; any other value, including null, gets a
				// URL and the attachment icon.
				if("0" != detail.DocumentNr)
				{
					// The relative path is built from the session, this item's RowID and the
					// document number, and uses the content type as the file extension.
					listElement.URL = $"documents/{SessionHandling.Instance.LoggedOnUser.UserSession}/{this.RowID}/{detail.DocumentNr}/Reisedetail/document.{detail.ContentType}";
					listElement.ImageSource = "AnhangVorhanden.png";
				}
				DetailElements.Add(listElement);
			});
		}

		public override string Title
		{
			get => this.TypeAsClearName;
		}

		public abstract string TypeAsClearName { get; }

		/// <summary>
		/// Goes through the virtual AmountAsString, so a subclass that overrides only the amount
		/// also changes this.
		/// </summary>
		public override string InfoToTheRight
        {
            get => AmountAsString;
        }

		public override string Subtitle
        {
			// Null names concatenate as empty, so both null gives " ", which has length 1 and
			// still counts as visible below.
			get => this.FirstName + " " + this.Surname;
        }

		public override string SubtitleLineTwo 
        {
            get => DurationString;
        }

        public virtual bool IsSubtitleLineOneVisible
        {
            // A null Subtitle makes the lifted comparison false, so the line is hidden.
            get => Subtitle?.Length > 0;
        }

		public virtual string Kind
        {
			get => "Reisebel";
        }

		public virtual string AmountAsString
        {
            // Uses the custom culture, so 1234.5 gives "1.234,50€".
            get => Cost.ToString("C2", Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.CultureInfoToDisplay);
        }

		public string PeriodAsString
        {
			get 
            {
				// Without a period this returns null instead of an empty string.
				if (PeriodAsArray != null)
                {
					DateTime from = PeriodAsArray[0];
					DateTime untill = PeriodAsArray[1];
					// The same day gives "<date> <time> - <time>", while different days give
					// "<date> - <date>".
					return Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.CombineDateInfos((DateTime?)this.PeriodAsArray[0], (DateTime?)this.PeriodAsArray[1]);
				}
                else { return null; }
            }
        }

        public virtual List<AdditonalInfo> AdditonalInfos
        {
			get 
            {
				List<AdditonalInfo> additonalInfo = new List<AdditonalInfo>();
                // The cost centre comes first and is added only when it is non-empty.
                if (CostCentre != null && CostCentre != "")
                {
					additonalInfo.Add(new AdditonalInfo() { Label = Language.GetTextById(76, "Kostenstelle:"), Value = CostCentre });
                }
				additonalInfo.AddRange(GetAdditionalInfos(DateFrom, DateTo));
                return additonalInfo;

            }
        }

		protected virtual List<AdditonalInfo> GetAdditionalInfos(DateTime? fromDate, DateTime? toDate) { 
			List<AdditonalInfo> additonalInfo = new List<AdditonalInfo>();
			if (fromDate != null)
            {
				// When both dates fall on the same calendar day there is a single "Datum:" entry
				// and no Beginn/Ende entries. For 09:00–17:00 the value is "<long date> 09:00  -
				// 17:00", with two spaces because the extra " " joins " - ". A midnight end time
				// adds nothing after the extra space.
				if (toDate != null && toDate?.Day == fromDate?.Day && toDate?.Month == fromDate?.Month && toDate?.Year == fromDate?.Year)
				{
					additonalInfo.Add(new AdditonalInfo() { Label = Language.GetTextById(84, "Datum:"), Value = Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetComplexDate(fromDate) + " " + (string.IsNullOrEmpty(Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetTime(toDate)) ? "" : " - " + Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetTime(toDate)) });
					return additonalInfo;
				}
				// Otherwise a start entry is added, followed below by an end entry. With only
				// toDate there is just the end entry, and with both null the list is empty.
				additonalInfo.Add(new AdditonalInfo() { Label = Language.GetTextById(77, "Beginn:"), Value = Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetComplexDate(fromDate) });
			}
			if (toDate != null)
            {
				additonalInfo.Add(new AdditonalInfo() { Label = Language.GetTextById(78, "Ende:"), Value = Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetComplexDate(toDate) });
            }
            return additonalInfo; }

		protected string DurationString {
			get 
            {
                // Both dates use the short combined form, which collapses to one date on the same
                // day. Only DateTo gives its date. Otherwise DateFrom's date is used, which is ""
                // when it is null.
                if (DateTo != null)
				{
					if (DateFrom != null)
					{
						return Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.CombineShortDateInfos(DateFrom, DateTo);
					}
					return Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetSimpleDate(DateTo);
				}
				return Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetSimpleDate(DateFrom);
            }
		}
	}
}
