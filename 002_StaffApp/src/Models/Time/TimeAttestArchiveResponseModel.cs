/*
 * Response wrapping the archive entries found under the JSON key "Archiv", besides the
 * ErrorResponseModel members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Time
{
    public class TimeAttestArchiveResponseModel : ErrorResponseModel
    {
        [JsonProperty("Archiv")]
        public List<TimeAttestArchiveItemModel> Archive { get; set; }
    }
}
