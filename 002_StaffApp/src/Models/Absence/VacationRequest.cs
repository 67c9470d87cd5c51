namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.Converter;
    using Com.Sage.AllaRix.Reusable.BusinessObjects;
    using Com.Sage.AllaRix.Reusable.Interfaces;
    using Com.Sage.AllaRix.Reusable.Localization;
    using Com.Sage.AllaRix.Reusable.SessionManagement;
    using Com.Sage.AllaRix.Reusable.XamarinExtentions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Every property maps one JSON key and is a string, except the details array and the DateTime
    /// array Period.
    /// </summary>
    public class VacationRequest : ITodoItem
    {
        [JsonProperty("fart")]
        public string TodoItemType { get; set; }

        [JsonProperty("datumvon")]
        public string DateFrom { get; set; }
        [JsonProperty("datumbis")]
        public string DateTo { get; set; }
        [JsonProperty("uhrzeitvon")]
        public string TimeFrom { get; set; }
        [JsonProperty("uhrzeitbis")]
        public string TimeTo { get; set; }
        /// <summary>
        /// MapToTodoItem turns the exact strings "0,00" and "0" into null; any other text, such as
        /// "0.00" or "7,50", is passed on unchanged.
        /// </summary>
        [JsonProperty("stunden")]
        public string Hours { get; set; }
        [JsonProperty("abw")]
        public string Abw { get; set; }
        [JsonProperty("abw_besch")]
        public string AbsenceLabel { get; set; }
        [JsonProperty("tage")]
        public string Days { get; set; }
        [JsonProperty("eindat")]
        public string CreationDate { get; set; }
        [JsonProperty("einzeit")]
        public string CreationTime { get; set; }
        [JsonProperty("ben")]
        public string Ben { get; set; }
        [JsonProperty("abwantragdetail")]
        public AbsenceDetail[] AbsenceDetails { get; set; }
        [JsonProperty("statusgen")]
        public string ApprovalState { get; set; }
        [JsonProperty("nachname")]
        public string Surname { get; set; }
        [JsonProperty("vorname")]
        public string Firstname { get; set; }
        [JsonProperty("apuebgenrowid")]
        public string GenRowID { get; set; }
        [JsonProperty("fdatum")]
        public string DeadLineDate { get; set; }
        [JsonProperty("ziel")]
        public string Destination { get; set; }
        [JsonProperty("kst_besch")]
        public string CostCenterDescription { get; set; }

        /// <summary>
        /// Built from a string by StringToDateTimeArrayConverter and handed to the item as
        /// PeriodAsArray.
        /// </summary>
        [JsonProperty("periode")]
        [JsonConverter(typeof(StringToDateTimeArrayConverter))]
        public DateTime[] Period { get; set; }

        /// <summary>
        /// Kept as text; MapToTodoItem sets Cost only when this parses as a number.
        /// </summary>
        [JsonProperty("kosten")]
        public string Costs { get; set; }

        public ToDoItem MapToTodoItem()
        {
            // A time of length 5 or 6 is used as given; any other length, including null, falls
            // back to "00:00". For example "08:30" (length 5) is used, while "8:30" (length 4) or
            // an empty string yields midnight of DateFrom.
            DateTime? dtFrom = (TimeFrom?.Length == 5 || TimeFrom?.Length == 6) ? ToDoItemFactory.ParseStringToDate(DateFrom, TimeFrom) : ToDoItemFactory.ParseStringToDate(DateFrom, "00:00");
            // Same length rule for the end of the range.
            DateTime? dtTo = (TimeTo?.Length == 5 || TimeTo?.Length == 6) ? ToDoItemFactory.ParseStringToDate(DateTo, TimeTo) : ToDoItemFactory.ParseStringToDate(DateTo, "00:00");

            // AbsenceLabel fills both Purpose and AbsenceType, and Deadline is always taken at
            // midnight of DeadLineDate.
            AbsenceItem absItem = new AbsenceItem
            {
                Type = (ToDoItemType)Enum.Parse(typeof(ToDoItemType), this.TodoItemType),
                Surname = Surname,
                FirstName = Firstname,
                RowID = GenRowID,
                CreationDate = ToDoItemFactory.ParseStringToDate(CreationDate, CreationTime),
                DateFrom = dtFrom,
                DateTo = dtTo,
                Deadline = ToDoItemFactory.ParseStringToDate(DeadLineDate, "00:00"),
                Purpose = AbsenceLabel,
                Destination = Destination,
                CostCentre = CostCenterDescription,
                PeriodAsArray = Period,
                AbsenceType = AbsenceLabel,
                ApprovalState = ApprovalState,
                PreCountedDays = Days,
                PreCountedHours = ("0,00" == Hours || "0" == Hours) ? null : Hours
            };

            // Costs are read with German rules, where "," is the decimal and "." the group
            // separator: "1.234,50" gives 1234.5, while "1234.50" gives 123450.
            CultureInfo culture = new CultureInfo("de");
            culture.NumberFormat.CurrencyDecimalSeparator = ",";
            double costs = 0;
            // When parsing fails, for null, empty or non-numeric text, Cost is left as the
            // AbsenceItem sets it.
            if (double.TryParse(Costs, NumberStyles.Number, culture, out costs))
            {
                absItem.Cost = costs;
            }

            // With null or empty details DetailElements is not assigned here at all.
            if (this.AbsenceDetails?.Length > 0)
            {
                absItem.DetailElements = new List<DetailElement>();
                foreach (AbsenceDetail absDetail in this.AbsenceDetails)
                {
                    // Title and Subtitle are copied first; the cases below may overwrite either.
                    var detailElement = new DetailElement
                    {
                        Title = absDetail.Title,
                        Subtitle = absDetail.Subtitle,
                    };
                    switch (absDetail.Kind)
                    {
                        // A remark gets the localized "Meine Bemerkung:" title only when the
                        // reordered name equals LoggedOnUser.UserName exactly, case included, and
                        // a user is logged on.
                        case "Bemerkung":
                            detailElement.ImageSource = "Bemerkung.png";
                            var benName = ToDoItemFactory.GetNameInCorrectOrder(absDetail.UserGerman);
                            if (SessionHandling.Instance?.LoggedOnUser != null && benName == SessionHandling.Instance.LoggedOnUser.UserName)
                            {
                                var title = Language.GetTextById(62, "Meine Bemerkung:");
                                detailElement.Title = title;
                            }
                            break;
                        case "Vertretung":
                            detailElement.ImageSource = "Vertretung.png";
                            break;
                        // Both approval levels render alike: Subtitle names the approver,
                        // Subtitle2 shows the parsed approval date and time, and the detail's own
                        // Subtitle, if not blank, moves into Subtitle3 as a comment.
                        case "Genehmigung1":
                        case "Genehmigung2":
                            detailElement.ImageSource = "Genehmigung.png";

                            var dtApproval = ToDoItemFactory.ParseStringToDate(absDetail.AbsenceDetailDate, absDetail.AbsenceDetailTime);
                            var labelAM = Language.GetTextById(63, "am:");
                            var labelUm = Language.GetTextById(64, "um");
                            var labelThroughApproved = Language.GetTextById(65, "Genehmigt durch:");
                            var labelInfoAboutApproval = Language.GetTextById(66, "Infos zur Genehmigung");
                            var labelUhr = Language.GetTextById(67, "Uhr");
                            var language = ToDoItemFactory.GetNameInCorrectOrder(absDetail.UserGerman);
                            detailElement.Subtitle = labelThroughApproved + " " + language;
                            detailElement.Title = labelInfoAboutApproval;
                            detailElement.ImageSource = "Genehmigung.png";
                            // Reads as the "am" label, date, "um" label, time and "Uhr" label,
                            // separated by spaces.
                            detailElement.Subtitle2 = labelAM + " " + DateFormater.GetNumbersOnlyDate(dtApproval) + " " + labelUm + " " + DateFormater.GetTime(dtApproval) + " " + labelUhr;
                            if (!string.IsNullOrWhiteSpace(absDetail.Subtitle))
                            {
                                var labelComment = Language.GetTextById(68, "Bemerkung:");
                                detailElement.Subtitle3 = labelComment + " " + absDetail.Subtitle;
                            }
                            break;
                        // Rejection at either level follows the approval layout with rejection
                        // labels and the same image.
                        case "Abgelehnt1":
                        case "Abgelehnt2":
                            detailElement.ImageSource = "Genehmigung.png";

                            var dtRejected = ToDoItemFactory.ParseStringToDate(absDetail.AbsenceDetailDate, absDetail.AbsenceDetailTime);
                            var labelAM1 = Language.GetTextById(63, "am:");
                            var labelUm1 = Language.GetTextById(64, "um:");
                            var labelRejectedBy = Language.GetTextById(81, "Abgelehnt durch:");
                            var labelInfoAboutRejection = Language.GetTextById(82, "Infos zur Ablehnung");
                            var labelUhr1 = Language.GetTextById(67, "Uhr");
                            var rejector = ToDoItemFactory.GetNameInCorrectOrder(absDetail.UserGerman);
                            detailElement.Subtitle = labelRejectedBy + " " + rejector;
                            detailElement.Title = labelInfoAboutRejection;
                            detailElement.ImageSource = "Genehmigung.png";

                            detailElement.Subtitle2 = labelAM1 + " " + DateFormater.GetNumbersOnlyDate(dtRejected) + " " + labelUm1 + " " + DateFormater.GetTime(dtRejected) + " " + labelUhr1;
                            if (!string.IsNullOrWhiteSpace(absDetail.Subtitle))
                            {
                                var labelComment = Language.GetTextById(68, "Bemerkung:");
                                detailElement.Subtitle3 = labelComment + " " + absDetail.Subtitle;
                            }
                            break;
                        // Cancellation puts the label and the canceller's name into Title and
                        // keeps the detail's Subtitle.
                        case "Storno":
                            detailElement.ImageSource = "Genehmigung.png";
                            var labelCancelledBy = Language.GetTextById(83, "Storniert von");
                            var cancelPerson = ToDoItemFactory.GetNameInCorrectOrder(absDetail.UserGerman);
                            detailElement.Title = labelCancelledBy + " " + cancelPerson;
                            break;
                        // Unknown kinds, including null, get the remark image and so fall under
                        // the blank-subtitle filter below.
                        default:
                            detailElement.ImageSource = "Bemerkung.png";
                            break;
                    }

                    // An element is dropped only when it has the remark image and a blank
                    // Subtitle, so remarks and unknown kinds without text are skipped, while
                    // approval, rejection, substitute and cancel entries are always kept.
                    if (!string.IsNullOrWhiteSpace(detailElement.Subtitle) || "Bemerkung.png" != detailElement.ImageSource)
                    {
                        absItem.DetailElements.Add(detailElement);
                    }
                }
            }

            return absItem;
        }
    }
}
