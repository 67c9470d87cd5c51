/*
 * Forms a JSON body whose outer object holds the session under rowid and the nested SickNoteData
 * under data.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.SickNote
{
    public class SickNoteRequestBody
    {
        [JsonProperty("data")]
        public SickNoteData Data { get; set; }
        [JsonProperty("rowid")]
        public string Session { get; set; }

        public class SickNoteData
        {
            [JsonProperty("fromdate")]
            public string FromDate { get; set; }
            [JsonProperty("todate")]
            public string ToDate { get; set; }
            [JsonProperty("info")]
            public string Info { get; set; }
            /// <summary>
            /// Image, FileName and FileData are all plain strings, so any file content must already
            /// be encoded as text before it is set here.
            /// </summary>
            [JsonProperty("image")]
            public string Image { get; set; }
            [JsonProperty("fileName")]
            public string FileName { get; set; }
            [JsonProperty("fileData")]
            public string FileData { get; set; }
            [JsonProperty("email")]
            public string Email { get; set; }
        }
    }
}
