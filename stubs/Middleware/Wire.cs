// Part of the stand-in for the middleware: how its answers and requests look on the wire.
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    /// <summary>
    /// Every answer carries a Content-Type: JSON for results and object-typed errors, plain text
    /// for HTTP errors (the app reads them into the model's error text, and array-typed calls can
    /// only take text there).
    /// </summary>
    public static class Wire
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true
        };

        public const string SessionExpired = "Die Session ist ungültig oder abgelaufen.";

        public static IResult Json(JsonNode node)
        {
            return Results.Text(node.ToJsonString(Options), "application/json", Encoding.UTF8);
        }

        /// <summary>
        /// A refusal inside a 200 answer, in the app's error model; the app maps it to an error status.
        /// </summary>
        public static IResult Error(string text, int code = 1)
        {
            return Json(new JsonObject { ["_error_code_"] = code, ["_error_"] = text });
        }

        public static IResult Text(int status, string text)
        {
            return Results.Text(text, "text/plain", Encoding.UTF8, status);
        }

        /// <summary>
        /// 403 for a session the server does not hold (any more): the app logs out on it.
        /// </summary>
        public static IResult Forbidden()
        {
            return Text(StatusCodes.Status403Forbidden, SessionExpired);
        }

        public static async Task<JsonObject> Body(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }

        /// <summary>
        /// The session as the app sends it: in the query of a GET, as "session" or "rowid" in a
        /// POST body, or in the session header.
        /// </summary>
        public static string Session(HttpRequest request, JsonObject body = null)
        {
            string session = request.Query["session"];
            session ??= (string)body?["session"] ?? (string)body?["rowid"];
            session ??= request.Headers["X-NORTAFEN-SESSION"];
            return string.IsNullOrEmpty(session) ? null : session;
        }

        public static string Query(HttpRequest request, string name)
        {
            return request.Query[name];
        }

        /// <summary>
        /// A query value as a number; missing or not a number is 0.
        /// </summary>
        public static int Number(HttpRequest request, string name)
        {
            return int.TryParse(Query(request, name), out var value) ? value : 0;
        }

        /// <summary>
        /// A refusal in the status model ({"status":"error","message":...}); the file calls show its
        /// message, as the word "error" marks the body as no document.
        /// </summary>
        public static IResult Refusal(string message)
        {
            return Json(new JsonObject { ["status"] = "error", ["message"] = message });
        }

        /// <summary>
        /// Runs the answer for the session's user, or answers 403 when the session is not live.
        /// </summary>
        public static IResult ForUser(MiddlewareState state, HttpRequest request, JsonObject body, Func<JsonObject, IResult> answer)
        {
            var user = state.UserForSession(Session(request, body));
            return user == null ? Forbidden() : answer(user);
        }

        /// <summary>
        /// Runs a file answer for the session's user. A session that is not live gets the JSON error
        /// with code 5, which the app's file download reads as 403 (it ignores the HTTP status).
        /// </summary>
        public static IResult ForUserFile(MiddlewareState state, HttpRequest request, Func<JsonObject, IResult> answer)
        {
            var user = state.UserForSession(Session(request));
            return user == null ? Json(new JsonObject { ["_error_code_"] = 5, ["status"] = "error", ["message"] = SessionExpired }) : answer(user);
        }

        /// <summary>
        /// A deep copy of a node from the state, so an answer never shares nodes with it.
        /// </summary>
        public static JsonNode Copy(JsonNode node)
        {
            return node?.DeepClone();
        }
    }
}
