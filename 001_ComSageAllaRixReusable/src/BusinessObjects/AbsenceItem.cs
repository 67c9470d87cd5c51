/*
 * Absence-request to-do entry that turns pre-counted hours, pre-counted days or a date span into
 * display text and adds its approval state to the detail rows. Hours take precedence over days,
 * and the day difference from DateFrom to DateTo is the last fallback.
 */
namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    using System;
    using System.Collections.Generic;

    public class AbsenceItem : ToDoItem
    {
        #region Public Properties

        public string PreCountedDays { get; set; }

        public string PreCountedHours { get; set; }

        public string AbsenceType { get; set; }

        public string ApprovalState { get; set; }

        /// <summary>
        /// Localized caption looked up by text id, with the German text as fallback.
        /// </summary>
        public override string TypeAsClearName =>  Reusable.Localization.Language.GetTextById(9, "Abwesenheitsantrag");

        /// <summary>
        /// Unlike AmountAsString, the day count is shown unchanged, so "2,5" appears as "2,5" with
        /// the plural unit; only the exact string "1" gets the singular unit.
        /// </summary>
        public override string InfoToTheRight
        {
            get
            {
                if (PreCountedHours != null)
                {
                    return PreCountedHours + " " + Reusable.Localization.Language.GetTextById(85, "h");
                }
                if (PreCountedDays != null)
                {
                    return PreCountedDays + (PreCountedDays == "1" ? " " + Reusable.Localization.Language.GetTextById(69, "Tag") : " " + Reusable.Localization.Language.GetTextById(70, "Tage"));
                }
                return DateFormater.GetDifferanceInDays(DateFrom, DateTo);
            }
        }

        public override string Kind => "ABWAntrag";

        public override string ImageSource => "absence.png";

        /// <summary>
        /// Numbers-only form of the creation date, or an empty string when no creation date is set.
        /// </summary>
        public string SubmitDate
        {
            get
            {
                if (CreationDate is null)
                {
                    return "";
                }
                return DateFormater.GetNumbersOnlyDate(CreationDate);
            }
        }

        public override string AmountAsString
        {
            get
            {
                if (PreCountedHours != null)
                {
                    return PreCountedHours + " " + Reusable.Localization.Language.GetTextById(85, "h");
                }
                if (PreCountedDays != null)
                {
                    string days = PreCountedDays;
                    // Keeps only the part before the first comma, so "2,5" shows as "2" with the
                    // plural unit and "1,0" shows as "1" with the singular unit.
                    if (days.Contains(","))
                    {
                        days = days.Split(',')[0];
                    }
                    return days + (days == "1" ? " " + Reusable.Localization.Language.GetTextById(69, "Tag") : " " + Reusable.Localization.Language.GetTextById(70, "Tage"));
                }
                return DateFormater.GetDifferanceInDays(DateFrom, DateTo);
            }
        }

        /// <summary>
        /// Builds a new list on every read: first the base class's date rows for DateFrom to
        /// DateTo, then a localized status row holding ApprovalState.
        /// </summary>
        public override List<AdditonalInfo> AdditonalInfos
        {
            get
            {
                List<AdditonalInfo> additonalInfos = new List<AdditonalInfo>();
                additonalInfos.AddRange(GetAdditionalInfos(DateFrom, DateTo));
                additonalInfos.Add(new AdditonalInfo() { Label = Reusable.Localization.Language.GetTextById(86, "Status:"), Value = ApprovalState });
                return additonalInfos;
            }
        }

        #endregion Public Properties
    }
}
