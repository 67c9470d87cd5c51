/*
 * A refund as sent by the server, grouping accounting data with lists of travel sections, drive
 * times, expenses and retrenchments. Each list stays null when its key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RefundModel
    {
        [JsonProperty("kontierung")]
        public AccountingModel Accounting { get; set; }

        [JsonProperty("verlauf")]
        public List<TravelSectionModel> TravelSections { get; set; }

        [JsonProperty("rzlz")]
        public List<DriveTimeModel> DriveTimes { get; set; }

        [JsonProperty("spesen")]
        public List<ExpenseModel> Expenses { get; set; }

        [JsonProperty("kuerz")]
        public List<RetrenchmentModel> Retrenchments { get; set; }
    }
}
