/*
 * Holds a deserialized activity-recording reply on top of the ErrorResponseModel members: a list
 * of InputfieldModel entries, a filter list and several plain strings, each filled from the JSON
 * key named in its attribute.
 */
using System;
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.ActivityRecording
{
    public class ActivityRecordingFieldsResponseModel : ErrorResponseModel
    {
        [JsonProperty("bengrp")]
        public string BenGroup { get; set; }

        [JsonProperty("eingabefelder")]
        public List<InputfieldModel> Fields { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// A reply without the "filter" key leaves this list null, so callers must check before
        /// iterating.
        /// </summary>
        [JsonProperty("filter")]
        public List<string> Filter { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("object")]
        public string Object { get; set; }
    }
}
