using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    /// <summary>
    /// Session and Type, which WithSAGEUriParams sends as headers.
    /// </summary>
    public class UriParameter : IHttpParameter
    {
        public string Session { get; set; }

        public string Type { get; set; }
    }
}
