/*
 * Base for GET calls: ExecuteImpl fetches a JObject from the middleware and passes it to
 * onResponse only on HTTP 200. A failed call and any other status both go to handleException, the
 * latter as an Exception naming the endpoint and status.
 */
namespace StaffApp.TimeBooking
{
    using Newtonsoft.Json.Linq;
    using Com.Sage.AllaRix.Reusable.Communication;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient;
    using System;
    using System.Net;

    public abstract class GetRequest<T> : BaseRequest<T>
    {
        /// <summary>
        /// Being async void, the caller cannot await this call; an exception thrown by the
        /// middleware call is routed to handleException.
        /// </summary>
        protected override async void ExecuteImpl(
            string endpoint,
            IHttpParameter parameters,
            Action<JObject> onResponse,
            Action<Exception> handleException)
        {
            JObject responseModel;
            HttpStatusCode responseStatus;
            // Only the await is inside the try, so an exception thrown by onResponse is not caught
            // here.
            try
            {
                (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<JObject>(endpoint, parameters);
            }
            catch (Exception ex)
            {
                handleException.Invoke(ex);
                // Without this return the status check below would run on unassigned results.
                return;
            }
            if (responseStatus == HttpStatusCode.OK)
            {
                onResponse.Invoke(responseModel);
            }
            else
            {
                // A non-OK status such as 404 never reaches onResponse; both callbacks are invoked
                // without null checks.
                handleException.Invoke(new Exception($"failed ExecuteImpl middleware request {endpoint} [{responseStatus}]"));
            }
        }
    }
}
