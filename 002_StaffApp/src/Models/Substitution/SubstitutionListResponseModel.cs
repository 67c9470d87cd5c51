/*
 * Adds to ErrorResponseModel an array of Employee objects read from the substitutions key.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;
using StaffApp.DataObjects;

namespace StaffApp.Models.Substitution
{
    public class SubstitutionListResponseModel : ErrorResponseModel
    {
        [JsonProperty("substitutions")]
        public Employee[] Substitutions { get; set; }
    }
}
