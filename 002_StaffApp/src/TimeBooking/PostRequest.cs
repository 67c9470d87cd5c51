/*
 * Base for POST calls: ExecuteImpl posts parameters to the middleware and passes the JObject to
 * onResponse only on HTTP 200 without an "xhrerror" key. An xhrerror body becomes an
 * XHRErrorException, another status a plain Exception; each failure is logged and passed to
 * handleException.
 */
namespace StaffApp.TimeBooking
{
    using Newtonsoft.Json.Linq;
    using Com.Sage.AllaRix.Reusable.Communication;
    using Com.Sage.AllaRix.Reusable.Exceptions;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient;
    using Com.Sage.AllaRix.Reusable.Logging;
    using System;
    using System.Net;

    public abstract class PostRequest<T> : BaseRequest<T>
    {
        protected override async void ExecuteImpl(
            string endpoint,
            IHttpParameter parameters,
            Action<JObject> onResponse,
            Action<Exception> handleException)
        {
            try
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<JObject>(endpoint, parameters);
                if (responseStatus == HttpStatusCode.OK)
                {
                    // "_error_code_" must then be present and convertible to int, or Value throws
                    // and that exception reaches the catch instead.
                    if (responseModel["xhrerror"] != null)
                    {
                        var xhrerror = responseModel["xhrerror"].Value<string>();
                        var errorCode = responseModel["_error_code_"].Value<int>();
                        var error = responseModel["_error_"].Value<string>();

                        Logger.Error(string.Format("XHRError={0}, _error_code={1}, _error={2}", xhrerror, errorCode, error));
                        throw new XHRErrorException(xhrerror, errorCode, error);
                    }

                    // This runs inside the try, so an exception from onResponse is also logged and
                    // given to handleException.
                    onResponse?.Invoke(responseModel);
                }
                else
                {
                    throw new Exception($"Failed middleware request {endpoint}  [{responseStatus}]");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                handleException?.Invoke(e);
            }
        }
    }
}
