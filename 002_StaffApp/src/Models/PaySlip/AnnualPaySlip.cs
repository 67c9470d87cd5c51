/*
 * One annual pay slip entry: counter, valid year, timeframe start and end, tax office transfer
 * date and whether a password is needed. The counter and year are integers, while the dates stay
 * strings as sent.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class AnnualPaySlip
    {
        [JsonProperty("Zaehler")]
        public int Counter { get; set; }

        [JsonProperty("Gueltigkeitsjahr")]
        public int ValidThrouYear { get; set; }

        [JsonProperty("Zeitraum_von")]
        public string TimeframeFrom { get; set; }

        [JsonProperty("Zeitraum_bis")]
        public string TimeframeTo { get; set; }

        [JsonProperty("Uebermittelt_Finanzamt")]
        public string TaxOfficeTransferDate { get; set; }

        [JsonProperty("Passwort_erforderlich")]
        public bool PasswordRequired { get; set; }
    }
}
