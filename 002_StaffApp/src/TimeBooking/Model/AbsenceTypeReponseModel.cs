/*
 * Response for the reason lists: ErrorResponseModel's error fields plus the AbsenceType entries
 * read from "data".
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;
using StaffApp.DataObjects;
using System.Collections.Generic;

namespace StaffApp.TimeBooking.Model
{
    public class AbsenceTypeReponseModel : ErrorResponseModel
    {
        [JsonProperty("data")]
        public List<AbsenceType> DataList { get; set; }
    }
}
