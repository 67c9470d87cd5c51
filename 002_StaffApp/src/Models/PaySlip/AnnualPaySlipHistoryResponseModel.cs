/*
 * Reply listing annual pay slips with header data: group, company and employee number as longs,
 * function, authorization and a password flag, plus messages.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class AnnualPaySlipHistoryResponseModel : ErrorResponseModel
    {
        [JsonProperty("Mobilgruppe")]
        public string MobileGroup { get; set; }

        [JsonProperty("Firma")]
        public long Company { get; set; }

        [JsonProperty("Personalnummer")]
        public long EmployeeNumber { get; set; }

        [JsonProperty("Funktion")]
        public string Function { get; set; }

        [JsonProperty("Berechtigung")]
        public string Authorization { get; set; }

        /// <summary>
        /// Read directly as a JSON boolean here, while PaySlipItem keeps the same "pwd" key as a
        /// string and PaySlipHistoryParameterModel sends a string under it.
        /// </summary>
        [JsonProperty("pwd")]
        public bool Password { get; set; }

        /// <summary>
        /// These are arrays, not lists; the message type is shared with
        /// PaySlipHistoryResponseModel.
        /// </summary>
        [JsonProperty("AnnualPayslips")]
        public AnnualPaySlip[] AnnualPayslips { get; set; }

        [JsonProperty("messages")]
        public AnnualPaySlipMessage[] PayslipMessages { get; set; }
    }
}
