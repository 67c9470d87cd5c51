/*
 * Response holding a plain list of strings read from the "Kennzeichen" key, plus the
 * ErrorResponseModel members.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models
{
    public class SelectListNumberPlatesModel: ErrorResponseModel
    {
        [JsonProperty("Kennzeichen")]
        public List<string> NumberPlates { get; set; }
    }
}
