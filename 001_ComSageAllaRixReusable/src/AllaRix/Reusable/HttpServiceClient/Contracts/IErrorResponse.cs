/*
 * Declares error fields that Json.NET maps from the same keys JsonConstants keeps for error code,
 * message and request error.
 */
using Newtonsoft.Json;

namespace AllaRix.Reusable.HttpServiceClient.Contracts
{
    public interface IErrorResponse
    {
        [JsonProperty("_error_code_")]
        int ErrorCode { get; set; }
        [JsonProperty("_error_")]
        string ErrorMessage { get; set; }
        [JsonProperty("xhrerror")]
        string XhrError { get; set; }
    }
}
