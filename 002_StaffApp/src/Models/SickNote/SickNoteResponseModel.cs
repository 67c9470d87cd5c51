/*
 * Adds to ErrorResponseModel an array of recipients, each read from an object with a name key.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.SickNote
{
    public class SickNoteResponseModel : ErrorResponseModel
    {
        [JsonProperty("recipients")]
        public Recipient[] Recipients { get; set; }

        public class Recipient {
            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
