/*
 * Sends GET, POST and PUT calls through Flurl and returns each reply as a model or raw data
 * together with an HttpStatusCode. Every request is built by CreateRequest, which sets the
 * timeout, headers and optional parameters and allows any HTTP status, so error statuses come back
 * as responses instead of exceptions. Overloads taking a string append it to BaseUri and forward
 * to the Uri overloads. Get and Post<TModel> also read error fields from JSON bodies and can turn
 * an apparent success into 500 or 403. Timing and JSON dumps of parameters are logged only while a
 * debugger is attached.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using Flurl.Http;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    public class ServiceClient : IServiceClient
    {
        /// <summary>
        /// TimeOutMs stays 0 here, which SetSAGEDefaults turns into its 20000 ms default.
        /// </summary>
        public ServiceClient(string baseUri)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
        }

        public ServiceClient(string baseUri, int timeOut)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            TimeOutMs = timeOut;
        }

        /// <summary>
        /// String overloads concatenate BaseUri and the relative path with no separator added, so
        /// one of them must carry the slash.
        /// </summary>
        public string BaseUri { get; set; }
        /// <summary>
        /// Request timeout in milliseconds; 0 selects the 20000 ms default.
        /// </summary>
        public int TimeOutMs { get; set; }

        public async Task<(TModel, HttpStatusCode)> Get<TModel>(string uri, IHttpHeader header, IHttpParameter uriparams)
        {
            // This overload passes TimeOutMs; calling the Uri overload directly without
            // customTimout uses 0, that is 20000 ms.
            return await Get<TModel>(new Uri(BaseUri + uri), header, uriparams, TimeOutMs);
        }

        /// <summary>
        /// Sends a GET, retrying once after a Flurl exception, and maps the reply to a model and
        /// status. A JSON success is deserialized and then checked for error fields; any other
        /// reply yields an error-filled model where TModel allows it, together with a non-success
        /// status.
        /// </summary>
        public async Task<(TModel, HttpStatusCode)> Get<TModel>(Uri uri, IHttpHeader header, IHttpParameter uriparams, int customTimout = 0)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            HttpMethod httpMethod = HttpMethod.Get;

            // The stopwatch runs only while a debugger is attached, and its elapsed time is read
            // only in the matching block below.
            var stopWatch = new Stopwatch();
            if (Debugger.IsAttached)
            {
                var uriparamsJson = JsonConvert.SerializeObject(uriparams);
                Logger.Debug($"{httpMethod} {uri} {uriparamsJson} <ENTRANCE>");
                stopWatch.Start();
            }

            // TModel needs a public parameterless constructor; this instance is what a non-JSON
            // reply's text is written into.
            TModel response = (TModel)Activator.CreateInstance(typeof(TModel));

            var flurlReq = CreateRequest(uri, header, uriparams, customTimout);

            HttpResponseMessage respObj;
            try
            {
                // Because CreateRequest allows any status, error statuses arrive here as responses
                // rather than as exceptions.
                respObj = await flurlReq.GetAsync();
            }
            catch (FlurlHttpException fe) // retry once if challenge or web exceptions has ocured (needed for fresh installs)
            {
                // One retry with the same request after waitHttpRetryMs; if that call fails too,
                // its exception goes to the caller.
                Logger.Debug($"WARNING: HttpCall retry in {MiscConstants.waitHttpRetryMs}ms because of failed request {uri} with {fe.Message}");
                await Task.Delay(MiscConstants.waitHttpRetryMs);
                respObj = await flurlReq.GetAsync();
            }
            catch (Exception e)
            {
                throw e;
            }

            HttpStatusCode statusCode;

            // The JSON path needs a success status and a media type of application/json in any
            // letter case; a missing Content-Type header gives null and takes the else branch.
            if (respObj.IsSuccessStatusCode && "application/json".Equals(respObj.Content.Headers.ContentType?.MediaType?.ToLower()))
            {
#pragma warning disable IDE0018 // Variable-Deklaration inlinen
                (response, statusCode) = await flurlReq.GetJson<TModel>();
#pragma warning restore IDE0018 // Variable-Deklaration inlinen

                // Each of the three checks finds the property by reflection and then casts, so any
                // TModel with one of these property names must derive from ErrorResponseModel.
                // They run in order and the ErrorCode check runs last, so its 403 or 500 wins over
                // the earlier ones.
                if (response.GetType().GetProperty("ErrorMessage") != null &&
                                                !(response as ErrorResponseModel).ErrorMessage.IsNullOrEmpty())
                    statusCode = HttpStatusCode.InternalServerError;

                if (response.GetType().GetProperty("XhrError") != null &&
                                                !(response as ErrorResponseModel).XhrError.IsNullOrEmpty())
                    statusCode = HttpStatusCode.InternalServerError;

                if (response.GetType().GetProperty("ErrorCode") != null &&
                                   (response as ErrorResponseModel).ErrorCode != 0)
                {
                    // The access-denied code becomes 403; any other nonzero code becomes 500.
                    if ((response as ErrorResponseModel).ErrorCode == MiscConstants.xhrErrorAccessDenied)
                    {
                        statusCode = HttpStatusCode.Forbidden;
                    }
                    else
                    {
                        statusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            else
            {
                // A JSON error body is deserialized into TModel; otherwise the raw text is written
                // into the ErrorMessage of the default instance.
                if ("application/json".Equals(respObj.Content.Headers.ContentType?.MediaType?.ToLower()))
                {
                    (response, _) = await flurlReq.GetJson<TModel>();
                }
                else
                {
                    string responseString = await respObj.Content.ReadAsStringAsync();
                    if (response.GetType().GetProperty("ErrorMessage") != null)
                        (response as ErrorResponseModel).ErrorMessage = responseString;
                }

                // A success status with a non-JSON body is reported as 500; a failed status such
                // as 404 is kept and also copied into ErrorCode.
                statusCode = respObj.IsSuccessStatusCode ? HttpStatusCode.InternalServerError :
                                                           respObj.StatusCode;

                if (response.GetType().GetProperty("ErrorCode") != null)
                    (response as ErrorResponseModel).ErrorCode = (int)statusCode;
            }

            if (Debugger.IsAttached)
            {
                stopWatch.Stop();
                Logger.Debug($"{httpMethod} {uri} <LEAVE> [{statusCode}] ({stopWatch.ElapsedMilliseconds}ms)");

                // Only non-OK outcomes dump the model, including the 500 or 403 derived from error
                // fields.
                if (statusCode != HttpStatusCode.OK)
                {
                    Logger.Debug("ERROR RESPONSE " + JsonConvert.SerializeObject(response));
                }

            }

            return (response, statusCode);
        }

        public async Task<(System.IO.Stream, HttpStatusCode)> GetStream(string uri, IHttpHeader header, IHttpParameter uriparams)
        {
            return await GetStream(new Uri(BaseUri + uri), header, uriparams);
        }

        /// <summary>
        /// Awaitable UriCall, StreamCall to SageAPI
        /// </summary>
        /// <returns>An Awaitable task which returns the response stream and the status code</returns>
        /// <param name="uri">The absolute Uri to call</param>
        public async Task<(System.IO.Stream, HttpStatusCode)> GetStream(Uri uri, IHttpHeader header, IHttpParameter uriparams)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            HttpMethod httpMethod = HttpMethod.Get;

            if (Debugger.IsAttached)
            {
                var uriparamsJson = Newtonsoft.Json.JsonConvert.SerializeObject(uriparams);
                Logger.Debug($"{httpMethod} {uri} {uriparamsJson} <ENTRANCE>");
            }
            else
            {
                // Without a debugger the parameters are logged through their string form instead
                // of JSON.
                Logger.Debug($"{httpMethod} {uri} {uriparams} <ENTRANCE>");
            }

            // Uses TimeOutMs, as the byte, Post and Put calls do.
            var resp = await CreateRequest(uri, header, uriparams, TimeOutMs).GetStreamAsync();

            if (Debugger.IsAttached)
            {
                Logger.Debug($"{httpMethod} {uri} <LEAVE> [??]");
            }

            // The status is always OK; the reply is not inspected here and no retry happens.
            return (resp, HttpStatusCode.OK);
        }

        /// <summary>
        /// Awaitable UriCall, BytearrayCall to SageAPI
        /// </summary>
        /// <returns>An Awaitable task which returns the response bytes and the status code</returns>
        /// <param name="uri">Uri relative to BaseUri</param>
        public async Task<(byte[], HttpStatusCode)> GetBytes(string uri, IHttpHeader header, IHttpParameter uriparams)
        {
            return await GetBytes(new Uri(BaseUri + uri), header, uriparams);
        }

        /// <summary>
        /// Reads the whole body into memory and decides the status from its shape: a body enclosed
        /// in braces is treated as a JSON error reply, anything else as data whose status comes
        /// from the response.
        /// </summary>
        public async Task<(byte[], HttpStatusCode)> GetBytes(Uri uri, IHttpHeader header, IHttpParameter uriparams)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            HttpMethod httpMethod = HttpMethod.Get;

            var responseStatus = HttpStatusCode.OK;

            if (Debugger.IsAttached)
            {
                var uriparamsJson = Newtonsoft.Json.JsonConvert.SerializeObject(uriparams);
                Logger.Debug($"{httpMethod} {uri} {uriparamsJson} <ENTRANCE>");
            }
            else
            {
                Logger.Debug($"{httpMethod} {uri} {uriparams} <ENTRANCE>");
            }

            var respMsg = await CreateRequest(uri, header, uriparams, TimeOutMs).GetAsync();
            var resp = await respMsg.Content.ReadAsByteArrayAsync();

            // The length check keeps the index reads valid on an empty body; a data payload that
            // happens to begin with '{' and end with '}' also takes this path.
            if (0 < resp.Length && resp[0] == '{' && resp[resp.Length - 1] == '}') // most likely an error message - test first and last char
            {
                // Errorresponse from SAGE - Deserialize with Json
                var responseJsonString = new System.Text.ASCIIEncoding().GetString(resp);

                if (Debugger.IsAttached)
                {
                    Logger.Debug($"Error not getting stream or ByteArray: {responseJsonString} <INTERMEDIATE>");
                }

                // If the braces enclose text that is not valid JSON, DeserializeObject throws and
                // the call fails.
                var modelResp = JsonConvert.DeserializeObject<StreamErrorResponseModel>(responseJsonString);

                // Access denied gives 403; a filled Messages array or a non-empty Message counts
                // as an ordinary server answer and keeps OK; any other JSON gives 500.
                if (modelResp.ErrorCode == MiscConstants.xhrErrorAccessDenied)
                {
                    responseStatus = HttpStatusCode.Forbidden;
                }
                else if (modelResp.Messages != null && modelResp.Messages.Length > 0 || !modelResp.Message.IsNullOrEmpty()) // this is to represent normal SAGE ERROR result
                {
                    responseStatus = HttpStatusCode.OK;
                } 
                else // other - 'Unknown'  JSON response not recognized
                {
                    responseStatus = HttpStatusCode.InternalServerError;
                }
            }
            else if (!respMsg.IsSuccessStatusCode)
            {
                responseStatus = respMsg.StatusCode;
            }

            if (Debugger.IsAttached)
            {
                Logger.Debug($"{httpMethod} {uri} <LEAVE> [{responseStatus}]");
            }

            // The bytes are returned in every case, including error replies; a non-JSON body keeps
            // OK on success and takes the response status otherwise.
            return (resp, responseStatus);
        }

        public async Task<HttpStatusCode> Post(string uri, IHttpHeader header, IHttpParameter uriparams, object model)
        {
            return await Post(new Uri(BaseUri + uri), header, uriparams, model);
        }

        /// <summary>
        /// Delegates to Post&lt;object&gt;; a plain object has none of the error properties, so
        /// only the HTTP status and content type decide the result.
        /// </summary>
        public async Task<HttpStatusCode> Post(Uri uri, IHttpHeader header, IHttpParameter uriparams, object model)
        {
            var (_, statusCode) = await Post<object>(uri, header, uriparams, model);
            return statusCode;
        }

        public async Task<(TModel, HttpStatusCode)> Post<TModel>(string uri, IHttpHeader header, IHttpParameter uriparams, object model)
        {
            return await Post<TModel>(new Uri(BaseUri + uri), header, uriparams, model);
        }

        /// <summary>
        /// Awaitable UriCall with Serialization, Deserialization, RestCall to SageAPI
        /// </summary>
        /// <returns>An Awaitable task which returns the deserialized response and the status code</returns>
        /// <param name="uri">The absolute Uri to call</param>
        /// <param name="model">Model to send, must not be null</param>
        public async Task<(TModel, HttpStatusCode)> Post<TModel>(Uri uri, IHttpHeader header, IHttpParameter uriparams, object model)
        {
            // Serializes model as the JSON body and maps the reply as Get does, but without a
            // retry.
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            HttpMethod httpMethod = HttpMethod.Post;

            var stopWatch = new Stopwatch();
            if (Debugger.IsAttached)
            {
                var uriparamsJson = JsonConvert.SerializeObject(uriparams);
                var modelJson = JsonConvert.SerializeObject(model);

                Logger.Debug($"{httpMethod} {uri} {uriparamsJson} {modelJson} <ENTRANCE>");
                stopWatch.Start();
            }
            else
            {
                Logger.Debug($"{httpMethod} {uri} {uriparams} {model} <ENTRANCE>");
            }

            var flurlReq = CreateRequest(uri, header, uriparams, TimeOutMs);

            // Created before the call so that a non-JSON error reply has an instance to carry its
            // text; TModel needs a public parameterless constructor.
            TModel retModel = (TModel)Activator.CreateInstance(typeof(TModel));

            // The task is kept so that ReceiveJson and ReceiveString below read the body of this
            // same response.
            var responseAsync = flurlReq.PostJsonAsync(model);
            var response = await responseAsync;
            var statusCode = response.StatusCode;

            // Same rules as in Get: a JSON success is checked for ErrorMessage, XhrError and
            // ErrorCode, with ErrorCode last so it decides between 403 and 500.
            if (response.IsSuccessStatusCode && "application/json".Equals(response.Content.Headers.ContentType?.MediaType?.ToLower()))
            {
                retModel = await responseAsync.ReceiveJson<TModel>();

                if (retModel.GetType().GetProperty("ErrorMessage") != null &&
                    !(retModel as ErrorResponseModel).ErrorMessage.IsNullOrEmpty())
                    statusCode = HttpStatusCode.InternalServerError;

                if (retModel.GetType().GetProperty("XhrError") != null &&
                    !(retModel as ErrorResponseModel).XhrError.IsNullOrEmpty())
                    statusCode = HttpStatusCode.InternalServerError;

                if (retModel.GetType().GetProperty("ErrorCode") != null &&
                                   (retModel as ErrorResponseModel).ErrorCode != 0)
                {
                    if ((retModel as ErrorResponseModel).ErrorCode == MiscConstants.xhrErrorAccessDenied)
                    {
                        statusCode = HttpStatusCode.Forbidden;
                    }
                    else
                    {
                        statusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            else
            {
                if ("application/json".Equals(response.Content.Headers.ContentType?.MediaType?.ToLower()))
                {
                    retModel = await responseAsync.ReceiveJson<TModel>();
                }
                else
                {
                    var responseString = await responseAsync.ReceiveString();
                    if (retModel.GetType().GetProperty("ErrorMessage") != null)
                        (retModel as ErrorResponseModel).ErrorMessage = responseString;
                }

                // A success with a non-JSON body becomes 500; failed statuses pass through and are
                // copied into ErrorCode where TModel has it.
                statusCode = response.IsSuccessStatusCode ? HttpStatusCode.InternalServerError :
                                                           response.StatusCode;

                if (retModel.GetType().GetProperty("ErrorCode") != null)
                    (retModel as ErrorResponseModel).ErrorCode = (int)statusCode;
            }

            if (Debugger.IsAttached)
            {
                stopWatch.Stop();
                Logger.Debug($"{httpMethod} {uri} <LEAVE> [{statusCode}] ({stopWatch.ElapsedMilliseconds}ms) ");

                if (statusCode != HttpStatusCode.OK)
                {
                    Logger.Debug("ERROR RESPONSE " + JsonConvert.SerializeObject(retModel));
                }
            }
            else
            {
                // Without a debugger only the final status is logged, with no timing or body.
                Logger.Debug($"{httpMethod} {uri} <LEAVE> [{statusCode}]");
            }

            return (retModel, statusCode);
        }

        /// <summary>
        /// Awaitable UriCall with Serialization, Deserialization, RestCall to SageAPI
        /// </summary>
        /// <returns>An Awaitable task which returns the deserialized response and the status code</returns>
        /// <param name="uri">The absolute Uri to call</param>
        /// <param name="model">Any kind of object, which will be Serialized</param>
        public async Task<(TModel, HttpStatusCode)> Put<TModel>(Uri uri, IHttpHeader header, IHttpParameter uriparams, object model)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            HttpMethod httpMethod = HttpMethod.Put;

            if (Debugger.IsAttached)
            {
                var uriparamsJson = JsonConvert.SerializeObject(uriparams);
                Logger.Debug($"{httpMethod} {uri} {uriparamsJson} <ENTRANCE>");
            }
            else
            {
                Logger.Debug($"{httpMethod} {uri} {uriparams} <ENTRANCE>");
            }

            // Returns whatever PutJson<TModel> produces, without the error mapping or retry used
            // by Get and Post.
            var result = await CreateRequest(uri, header, uriparams, TimeOutMs).PutJson<TModel>(model);
            Logger.Debug($"{httpMethod} {uri} <LEAVE>");
            return result;
        }

        /// <summary>
        /// Builds every request in a fixed order: the timeout first, since that step turns the
        /// address string into a Flurl request, then the headers, then AllowAnyHttpStatus so error
        /// statuses return instead of throwing, and the parameters last.
        /// </summary>
        private static IFlurlRequest CreateRequest(Uri uri, IHttpHeader header, IHttpParameter uriparams,
                                                                                    int customTimeout = 0)
        {
            var theHeaders = header;

            // Without a header object the request asks for JSON in both directions, with the de-DE
            // language.
            if (header == null)
            {
                theHeaders = new HttpHeader
                {
                    AcceptedFormat = "application/json",
                    ContentType    = "application/json",
                    AcceptLanguage = "de-DE"
                };
            }

            var flurlReq = uri.ToString().SetSAGEDefaults(customTimeout).WithSAGEHeaders(theHeaders).AllowAnyHttpStatus();

            // Null parameters are skipped; the returned request is ignored because
            // WithSAGEUriParams changes flurlReq itself.
            if (uriparams != null)
                flurlReq.WithSAGEUriParams(uriparams);

            return flurlReq;
        }
    }
}
