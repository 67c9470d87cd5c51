using Newtonsoft.Json;
using AllaRix.Reusable.HttpServiceClient.Contracts;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    /// <summary>
    /// Common error fields that ServiceClient inspects after a call; Newtonsoft maps these
    /// unannotated properties by name.
    /// </summary>
    public class ErrorResponseModel : IErrorResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string XhrError { get; set; }
    }
}
