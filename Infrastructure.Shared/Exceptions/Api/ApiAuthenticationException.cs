using System.Net;

namespace Infrastructure.Shared.Exceptions.Api
{
    /// <summary>
    /// A call to the server refused for want of a valid login (401/403).
    /// </summary>
    public class ApiAuthenticationException : ApiException
    {
        public ApiAuthenticationException(HttpStatusCode statusCode, string message) : base(statusCode, message)
        {
        }
    }
}
