using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    /// <summary>
    /// for an HTTP Post message we expect the middleware to like to know:
    /// "Accept-Language"
    /// "Content-Type"
    /// "Accept"
    /// </summary>
    public interface IHttpHeader
    {
        /// <summary>
        /// JsonProperty names come from HttpHeaderNames, so serialised keys are the real header
        /// names.
        /// </summary>
        [JsonProperty(HttpHeaderNames.AcceptLanguage)]
        string AcceptLanguage { get; }
        /// <summary>
        /// Serialised under the Content-Type header name.
        /// </summary>
        [JsonProperty(HttpHeaderNames.ContentType)]
        string ContentType { get; }
        /// <summary>
        /// The property is named AcceptedFormat but is serialised as "Accept".
        /// </summary>
        [JsonProperty(HttpHeaderNames.Accept)]
        string AcceptedFormat { get; }
    }
}
