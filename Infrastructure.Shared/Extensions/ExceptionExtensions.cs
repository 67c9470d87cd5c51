using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Infrastructure.Shared.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The localization key that tells the user what went wrong: no network, no connection to
        /// the server, a connection broken off, another failure of the request, or any other error.
        /// </summary>
        public static string GetTranslationKey(this Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e is SocketException socketException)
                {
                    return socketException.SocketErrorCode == SocketError.NetworkUnreachable || socketException.SocketErrorCode == SocketError.NetworkDown
                        ? "Network_Not_Connected"
                        : "HttpRequest_WebException_ConnectionFailed";
                }
                if (e is IOException)
                {
                    return "HttpRequest_WebException_ConnectionInterupted";
                }
            }
            return exception is HttpRequestException || exception is WebException
                ? "HttpRequest_WebException_UnknownError"
                : "HttpRequest_Exception_UnknownError";
        }
    }
}
