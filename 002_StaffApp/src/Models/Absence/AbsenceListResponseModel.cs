/*
 * Response for the absence list: the vacation requests under "VacationRequests" plus the error
 * fields inherited from ErrorResponseModel.
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

    public class AbsenceListResponseModel : ErrorResponseModel
    {
        [JsonProperty("VacationRequests")]
        public VacationRequest[] VacationRequests { get; set; }
    }
}
