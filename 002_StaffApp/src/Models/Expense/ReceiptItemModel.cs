/*
 * One receipt as listed by the server: integer Fnr and Pnr, status, begin and end date and time,
 * KostenStelle, CostBearer, Project and similar keys, most paired with a matching ...Description
 * property, plus error and lock flags. Dates and times stay strings exactly as sent. Only
 * ByYearMonthDay and LastChanged parse them, both with the invariant culture, so the device's
 * regional settings never change the result.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ReceiptItemModel
    {
        [JsonProperty("fnr")]
        public int Fnr { get; set; }

        [JsonProperty("pnr")]
        public int Pnr { get; set; }

        [JsonProperty("belnr")]
        public string ReceiptNr { get; set; }

        /// <summary>
        /// ReceiptDate is not parsed anywhere in this class and stays as sent.
        /// </summary>
        [JsonProperty("beldatum")]
        public string ReceiptDate { get; set; }

        [JsonProperty("rstatus")]
        public string RStatus { get; set; }

        [JsonProperty("vondat")]
        public string BeginDate { get; set; }

        [JsonProperty("zvon")]
        public string BeginTime { get; set; }

        [JsonProperty("bisdat")]
        public string EndDate { get; set; }

        [JsonProperty("zbis")]
        public string EndTime { get; set; }

        [JsonProperty("typ")]
        public string Type { get; set; }

        [JsonProperty("rart")]
        public string RKind { get; set; }

        [JsonProperty("kalender")]
        public string Calendar { get; set; }

        [JsonProperty("kst")]
        public string KostenStelle { get; set; }

        [JsonProperty("ktr")]
        public string CostBearer { get; set; }

        [JsonProperty("projekt")]
        public string Project { get; set; }

        [JsonProperty("rgru")]
        public string TravelGroup { get; set; }

        [JsonProperty("rgst")]
        public string FeeLevel { get; set; }

        [JsonProperty("zweck")]
        public string Purpose { get; set; }

        [JsonProperty("auszahl")]
        public string Payout { get; set; }

        /// <summary>
        /// Error is a plain boolean, and its text arrives separately in ErrorMessage.
        /// </summary>
        [JsonProperty("fehler")]
        public bool Error { get; set; }

        [JsonProperty("fehlertxt")]
        public string ErrorMessage { get; set; }

        [JsonProperty("land")]
        public string Country { get; set; }

        [JsonProperty("ziel")]
        public string Target { get; set; }

        [JsonProperty("typ_besch")]
        public string TypeDescription { get; set; }

        [JsonProperty("kalender _besch")]
        public string CalendarDescription { get; set; }

        [JsonProperty("land_besch")]
        public string CountryDescription { get; set; }

        [JsonProperty("rgst_besch")]
        public string FeeLevelDescription { get; set; }

        [JsonProperty("kst_besch")]
        public string CostCenterDescription { get; set; }

        [JsonProperty("rart_besch")]
        public string RKindDescription { get; set; }

        [JsonProperty("rgru_besch")]
        public string TravelGroupDescription { get; set; }

        [JsonProperty("ktr_besch")]
        public string CostBearerDescription { get; set; }

        [JsonProperty("projekt_besch")]
        public string ProjectDescription { get; set; }

        [JsonProperty("rstatus_besch")]
        public string RStatusDescription { get; set; }

        [JsonProperty("locked")]
        public bool IsLocked { get; set; }

        /// <summary>
        /// Date and time of the last change arrive as separate strings and are combined only in
        /// LastChanged.
        /// </summary>
        [JsonProperty("laed")]
        public string LastChangedDate { get; set; }

        [JsonProperty("laez")]
        public string LastChangedTime { get; set; }

        /// <summary>
        /// Not mapped from JSON: BeginDate written year, month, day ("31.01.2024" gives
        /// "2024-01-31"); a BeginDate in another form is returned as it is.
        /// </summary>
        public string ByYearMonthDay => DateTime.TryParseExact(BeginDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime beginDate)
            ? beginDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            : BeginDate;

        /// <summary>
        /// Joins LastChangedDate and LastChangedTime with no separator and parses the result as
        /// "dd.MM.yyyyHH:mm:ss"; for example, "31.01.2024" and "14:05:00" give 31 January 2024 at
        /// 14:05:00. A missing part or any other layout yields DateTime.MinValue, the same value
        /// ExpenseItem.LastChanged starts with.
        /// </summary>
        public DateTime LastChanged
        {
            get
            {
                if (DateTime.TryParseExact(LastChangedDate + LastChangedTime, "dd.MM.yyyyHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastChangedDate))
                {
                    return lastChangedDate;
                }

                return DateTime.MinValue;
            }
        }
    }
}
