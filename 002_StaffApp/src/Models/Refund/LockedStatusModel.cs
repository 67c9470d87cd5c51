/*
 * Extends StatusResponse with one Boolean read from locked; a missing key means false.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class LockedStatusModel : StatusResponse
    {
        [JsonProperty("locked")]
        public Boolean IsLocked { get; set; }
    }
}
