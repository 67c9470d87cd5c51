/*
 * Adds to ErrorResponseModel two group codes and a list of InputfieldModel entries read from
 * eingabefelder. A missing list stays null rather than empty.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimeFieldsResponseModel : ErrorResponseModel
    {
        [JsonProperty("bengrp")]
        public string UserGroup { get; set; }
        [JsonProperty("gengru")]
        public string ApprovalGroup { get; set; }
        [JsonProperty("eingabefelder")]
        public List<InputfieldModel> Fields { get; set; }
    }
}
