/*
 * URI parameters for the absence type request, filtered by "usergroup"; Type and Session carry no
 * JsonProperty name.
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient;

    public class AbsenceTypesUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }

        [JsonProperty("usergroup")]
        public string Usergroup { get; set; }
    }
}
