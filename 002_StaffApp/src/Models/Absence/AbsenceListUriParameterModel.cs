/*
 * URI parameters for the absence list; Type and Session carry no JsonProperty name, while Year and
 * Status map to "year" and "status".
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient;

    public class AbsenceListUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }

        [JsonProperty("year")]
        public string Year { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
