/*
 * Holds one history entry of a vacation request as read from JSON; VacationRequest.MapToTodoItem
 * switches on Kind and turns each entry into a DetailElement using its date, time and user.
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;

    public class AbsenceDetail
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("subtitle")]
        public string Subtitle { get; set; }

        [JsonProperty("art")]
        public string Kind { get; set; }

        [JsonProperty("benutzer")]
        public string UserGerman { get; set; }

        [JsonProperty("datum")]
        public string AbsenceDetailDate { get; set; }

        [JsonProperty("uhrzeit")]
        public string AbsenceDetailTime { get; set; }
    }
}
