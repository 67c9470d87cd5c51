/*
 * Extension methods that turn a base address and the client's typed header and parameter models
 * into a Flurl request. SetSAGEDefaults starts the request from the address string with a timeout,
 * WithSAGEHeaders adds header values, and WithSAGEUriParams picks an ApplyProperties overload by
 * the parameter's runtime type. UriParameter values go into headers, whereas StringUriParameter
 * values mostly become query parameters. WithSAGEHeaders and WithSAGEUriParams change the request
 * they are given and return that same request so the calls can be chained.
 */
using Flurl;
using Flurl.Http;
using System;
using Newtonsoft.Json;
using AllaRix.Reusable.HttpServiceClient.Contracts;
using Com.Sage.AllaRix.Reusable.FileHandling;
using System.Net.Http;
using Com.Sage.AllaRix.Reusable.Logging;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    public static partial class FlurlExtensions
    {
        public static IFlurlRequest SetSAGEDefaults(this string baseUri, int customTimeout = 0)
        {
            int timeoutMs = customTimeout;
            // A timeout of 0 means not set and becomes 20000 ms; any other value, for example
            // 5000, is used as given.
            if (timeoutMs == 0)
            {
                timeoutMs = 20000;
            }

            return baseUri.WithTimeout(TimeSpan.FromMilliseconds(timeoutMs));
        }

        public static IFlurlRequest WithSAGEUriParams(this IFlurlRequest req, IHttpParameter uriparams)
        {
            // Only the two known parameter types are applied; any other IHttpParameter, or null,
            // leaves the request unchanged.
            if (uriparams is Models.UriParameter)
            {
                var uriParams = uriparams as Models.UriParameter;
                ApplyProperties(req, uriParams);
            }
            else if (uriparams is Models.StringUriParameter)
            {
                var uriParams = uriparams as Models.StringUriParameter;
                ApplyProperties(req, uriParams);
            }

            return req;
        }

        public static IFlurlRequest WithSAGEHeaders(this IFlurlRequest req, IHttpHeader httpHeader)
        {
            // Only an HttpHeader instance adds headers, each only when its value is non-null; the
            // request returned by WithHeader is dropped, so this relies on WithHeader changing req
            // itself.
            if (httpHeader is Models.HttpHeader)
            {
                var httpHeaderProps = httpHeader as Models.HttpHeader;

                if (httpHeaderProps.AcceptLanguage != null)
                    req.WithHeader(Constants.HttpMessageHeaderParameters.ACCEPT_LANGUAGE,
                        httpHeaderProps.AcceptLanguage);

                if (httpHeaderProps.AcceptedFormat != null)
                    req.WithHeader(Constants.HttpMessageHeaderParameters.ACCEPT,
                                   httpHeaderProps.AcceptedFormat);

                if (httpHeaderProps.ContentType != null)
                    req.WithHeader(Constants.HttpMessageHeaderParameters.CONTENT_TYPE,
                        httpHeaderProps.ContentType);
            }

            return req;
        }

        private static void ApplyProperties(IFlurlRequest req, Models.UriParameter uriParams)
        {
            // Here the session is sent as a header, unlike the StringUriParameter overload, which
            // puts it in the query string.
            if (uriParams.Session != null)
                req.WithHeader(Constants.HttpMessageHeaderParameters.SAGE_SESSION, uriParams.Session);
            // Type maps DEF to the vendor content type and PLAIN to plain text; any other value is
            // sent verbatim as the content type header.
            if (uriParams.Type != null)
                req.WithHeader(
                    Constants.HttpMessageHeaderParameters.HTTP_CONTENT_TYPE,
                    uriParams.Type == Constants.UriParameterType.DEF
                        ? Constants.HttpMessageHeaderContentTypes.VND_SAGE
                        : uriParams.Type == Constants.UriParameterType.PLAIN
                            ? Constants.HttpMessageHeaderContentTypes.PLAIN
                            : uriParams.Type
                );
        }

        private static void ApplyProperties(IFlurlRequest req, Models.StringUriParameter stringUriParams)
        {
            // Each non-null property becomes one query parameter on the request's Url; null
            // properties add nothing, so an all-null parameter adds no query string.
            if (stringUriParams.Session != null)
                req.Url.SetQueryParam(Constants.HttpRequestParameters.SESSION, stringUriParams.Session);
            if (stringUriParams.Data != null)
                req.Url.SetQueryParam(Constants.HttpRequestParameters.DATA, stringUriParams.Data);
            if (stringUriParams.NortafenQueryString != null)
                req.Url.SetQueryParam(Constants.HttpRequestParameters.NORTAFEN_QUERY_STRING, stringUriParams.NortafenQueryString);
            if (stringUriParams.Method != null)
                req.Url.SetQueryParam(Constants.HttpRequestParameters.METHOD, stringUriParams.Method);
            if (stringUriParams.Object != null)
                req.Url.SetQueryParam(Constants.HttpRequestParameters.OBJECT, stringUriParams.Object);
            if (stringUriParams.TableDefinition != null)
                req.Url.SetQueryParam(Constants.HttpRequestParameters.TABLE_DEFINITION,
                                                                    stringUriParams.TableDefinition);
            // Same Type mapping as the UriParameter overload: DEF, PLAIN or the value itself.
            if (stringUriParams.Type != null)
                req.WithHeader(
                    Constants.HttpMessageHeaderParameters.HTTP_CONTENT_TYPE,
                    stringUriParams.Type == Constants.UriParameterType.DEF
                        ? Constants.HttpMessageHeaderContentTypes.VND_SAGE
                        : stringUriParams.Type == Constants.UriParameterType.PLAIN
                            ? Constants.HttpMessageHeaderContentTypes.PLAIN
                            : stringUriParams.Type
                );
        }
    }
}
