using System;
using System.Net;

namespace Infrastructure.Shared.Exceptions.Api
{
    /// <summary>
    /// A call to the server that was answered with a failure status.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
