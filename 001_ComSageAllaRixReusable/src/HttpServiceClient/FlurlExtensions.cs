/*
 * Wraps Flurl requests with one shared JSON setup, plus headers and query parameters read by
 * reflection, then runs GET, POST or PUT calls that return both the deserialized body and the
 * status code. The Url and string overloads only build a FlurlRequest and forward to the
 * IFlurlRequest versions, so the behaviour lives there. Settings, headers and parameters change
 * the same request object and return it, so they chain before a verb call. Every verb call goes
 * through GetDetailsOfResponse, which pairs the parsed model with the response status.
 */
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    public static class FlurlExtensions
    {
        /// <summary>
        /// One serializer instance, built once with the external settings (indented output, null
        /// members left out), is handed to every request that SetSAGEDefaults configures.
        /// </summary>
        private static readonly ISerializer _serializer = new NewtonsoftJsonSerializer(new Newtonsoft.Json.JsonSerializerSettings().InitializeForExternalSerialization());

        public static IFlurlRequest SetSAGEDefaults(this IFlurlRequest request)
        {
            return request.ConfigureRequest(settings =>
            {
                settings.JsonSerializer = _serializer;
            });
        }

        /// <summary>
        /// customTimeOut is in milliseconds, so 5000 gives a 5 second limit; zero or negative
        /// leaves Flurl's timeout unchanged and only the serializer is swapped.
        /// </summary>
        public static IFlurlRequest SetSAGEDefaults(this IFlurlRequest request, int customTimeOut)
        {
            return request.ConfigureRequest(settings =>
            {
                settings.JsonSerializer = _serializer;
                if (customTimeOut > 0)
                {
                    settings.Timeout = TimeSpan.FromMilliseconds(customTimeOut);
                }
            });
        }

        /// <summary>
        /// Starts a fresh request from the Url, so nothing set on another request for the same
        /// address carries over.
        /// </summary>
        public static IFlurlRequest SetSAGEDefaults(this Url url)
        {
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return fluentURL.SetSAGEDefaults();
        }

        public static IFlurlRequest SetSAGEDefaults(this string ur, int customTimeOut)
        {
            Url url = new Url(ur);
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return fluentURL.SetSAGEDefaults(customTimeOut);
        }

        /// <summary>
        /// Headers come from reflection, not a fixed list: each property carrying a JsonProperty
        /// attribute becomes a header named by that attribute and holding the property's current
        /// value, and null values are skipped.
        /// </summary>
        public static IFlurlRequest WithSAGEHeaders(this IFlurlRequest request, IHttpHeader httpHeaders)
        {
            void processParamType(IFlurlRequest requestPar, IHttpHeader headerParamsPar, PropertyInfo[] propsPar)
            {
                foreach (var prop in propsPar)
                {
                    foreach (JsonPropertyAttribute Attributes in prop.GetCustomAttributes(typeof(JsonPropertyAttribute), true))
                    {
                        var value = prop.GetValue(headerParamsPar);
                        if (value != null)
                        {
                            requestPar.WithHeader(Attributes.PropertyName, value);
                        }
                    }
                }
            }

            // Two passes: first the properties declared on IHttpHeader, then those of the runtime
            // type, so members that only the concrete class declares are sent too.
            var props = typeof(IHttpHeader).GetProperties();
            processParamType(request, httpHeaders, props);

            props = httpHeaders.GetType().GetProperties();
            processParamType(request, httpHeaders, props);

            return request;
        }

        /// <summary>
        /// Same reflection scheme as WithSAGEHeaders, but each attributed non-null property becomes
        /// a query-string parameter, e.g. a LanguageUriParameter with UserLanguage "de" adds
        /// userLanguage=de.
        /// </summary>
        public static IFlurlRequest WithSAGEUriParams(this IFlurlRequest request, IHttpParameter uriParams)
        {
            void processParamType(IFlurlRequest requestPar, IHttpParameter uriParamsPar, PropertyInfo[] propsPar)
            {
                foreach (var prop in propsPar)
                {
                    foreach (JsonPropertyAttribute Attributes in prop.GetCustomAttributes(typeof(JsonPropertyAttribute), true))
                    {
                        var value = prop.GetValue(uriParamsPar);
                        if (value != null)
                        {
                            requestPar.SetQueryParam(Attributes.PropertyName, value);
                        }
                    }
                }
            }

            var props = typeof(IHttpParameter).GetProperties();
            processParamType(request, uriParams, props);

            props = uriParams.GetType().GetProperties();
            processParamType(request, uriParams, props);

            return request;
        }

        public static IFlurlRequest WithSAGEUriParams(this string ur, IHttpParameter uriParams)
        {
            Url url = new Url(ur);
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return fluentURL.WithSAGEUriParams(uriParams);
        }

        public static IFlurlRequest WithSAGEHeaders(this Url url, IHttpHeader httpHeaders)
        {
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return fluentURL.WithSAGEHeaders(httpHeaders);
        }

        public static IFlurlRequest WithSAGEHeaders(this string ur, IHttpHeader httpHeaders)
        {
            Url url = new Url(ur);
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return fluentURL.WithSAGEHeaders(httpHeaders);
        }


        /// <summary>
        /// ResponseContentRead buffers the whole body before the task completes, so
        /// GetDetailsOfResponse can read it afterwards.
        /// </summary>
        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> GetJson<TModel>(this IFlurlRequest request)
        {
            return await GetDetailsOfResponse<TModel>(() => request.GetAsync(default, HttpCompletionOption.ResponseContentRead));
        }



        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> GetJson<TModel>(this Url url)
        {
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return await fluentURL.GetJson<TModel>();
        }



        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> GetJson<TModel>(this string ur)
        {
            Url url = new Url(ur);
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return await fluentURL.GetJson<TModel>();
        }

        /// <summary>
        /// data is serialized with the request's configured serializer, which is the shared one
        /// only if SetSAGEDefaults ran on this request first.
        /// </summary>
        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> PostJson<TModel>(this IFlurlRequest request, object data)
        {
            return await GetDetailsOfResponse<TModel>(() => request.PostJsonAsync(data, default, HttpCompletionOption.ResponseContentRead));
        }

        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> PostJson<TModel>(this Url url, object data)
        {
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return await fluentURL.PostJson<TModel>(data);
        }

        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> PostJson<TModel>(this string ur, object data)
        {
            Url url = new Url(ur);
            IFlurlRequest fluentURL = new FlurlRequest(url);
            return await fluentURL.PostJson<TModel>(data);
        }



        public static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> PutJson<TModel>(this IFlurlRequest request, object data)
        {
            return await GetDetailsOfResponse<TModel>(() => request.PutJsonAsync(data, default, HttpCompletionOption.ResponseContentRead));
        }

        /// <summary>
        /// The factory is invoked once; its task is awaited for the status code and then handed to
        /// Flurl's ReceiveJson, which awaits that same finished task and deserializes the body into
        /// TModel, so no second HTTP call is made.
        /// </summary>
        internal static async Task<(TModel Value, HttpStatusCode HttpStatusCode)> GetDetailsOfResponse<TModel>(Func<Task<HttpResponseMessage>> getResponse)
        {
            var responseTask = getResponse();
            var response = await responseTask;
            var value = await responseTask.ReceiveJson<TModel>();
            var statusCode = response.StatusCode;
            return (value, statusCode);
        }
    }
}
