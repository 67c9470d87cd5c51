using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    /// <summary>
    /// The interface that every communication with the middleware shall access
    /// Each implementation of IHttpParameter must be serializable with Newtonsoft.Json
    /// </summary>
    public interface IServiceClient
    {
        /// <summary>
        /// Base address that relative service URIs are resolved against.
        /// </summary>
        string BaseUri { get; }
        /// <summary>
        /// Timeout time for connection in milliseconds.
        /// </summary>
        int TimeOutMs { get; }

        /// <summary>
        /// Basic HTTP GET method with query parameters.
        /// It is already wrapped with JsonHandling.WrapGetParameter() to an ArgtrackGetParameter.
        /// So it is also whatsoever prepared for an Argtrack Service.
        /// </summary>
        Task<(TModel result, HttpStatusCode statusCode)> Get<TModel>(System.Uri uri, IHttpHeader header, IHttpParameter uriparams, int customTimout);

        /// <summary>
        /// Like Get, but returns the raw response stream and takes no custom timeout.
        /// </summary>
        Task<(Stream result, HttpStatusCode statusCode)> GetStream(System.Uri uri, IHttpHeader header, IHttpParameter uriparams);

        /// <summary>
        /// Basic HTTP POST method with a data body to the URI. This is purely a HTTP POST ansich with no extensions
        /// return is the HttpStatusCode
        /// </summary>
        Task<HttpStatusCode> Post(System.Uri uri, IHttpHeader header, IHttpParameter uriparams, object model);

        /// <summary>
        /// Basic HTTP POST method with a data body to the URI. This is purely a HTTP POST ansich with no extensions
        /// return is for JSON-Type of result
        /// </summary>
        Task<(TModel result, HttpStatusCode statusCode)> Post<TModel>(System.Uri uri, IHttpHeader header, IHttpParameter uriparams, object model);

        /// <summary>
        /// Basic HTTP PUT method.
        /// </summary>
        Task<(TModel result, HttpStatusCode statusCode)> Put<TModel>(System.Uri uri, IHttpHeader header, IHttpParameter uriparams, object model);
    }
}
