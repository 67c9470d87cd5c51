/*
 * Optional header values; WithSAGEHeaders sends only those that are not null.
 */
namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    public class HttpHeader : IHttpHeader
    {
        public string AcceptLanguage { get; set; }

        public string ContentType { get; set; }

        public string AcceptedFormat { get; set; }
    }
}
