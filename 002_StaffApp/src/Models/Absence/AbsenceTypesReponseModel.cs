/*
 * Response listing absence types: AbsenceType entries under "absenceTypes" plus the inherited
 * error fields.
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
    using StaffApp.DataObjects;

    public class AbsenceTypesReponseModel : ErrorResponseModel
    {
        [JsonProperty("absenceTypes")]
        public AbsenceType[] AbsenceTypes { get; set; }
    }
}
