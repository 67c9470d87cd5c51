// Part of the stand-in for the middleware: the assigner's endpoint, server info, login, labels,
// travel settings, logout and the Firebase token.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    public static class LoginRoutes
    {
        public const string WrongLogin = "Benutzername oder Passwort ist falsch.";

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The assigner: a known user is sent to this very server.
            app.MapGet("endpoint", (HttpRequest r) => state.User(Wire.Query(r, "user")) == null
                ? Wire.Text(StatusCodes.Status404NotFound, "Kein Endpoint für diesen Benutzer")
                : Wire.Json(new JsonObject { ["endpoint"] = $"{r.Scheme}://{r.Host}{r.PathBase}/" }));

            app.MapGet("MiddlewareInfo", () => Wire.Json(Wire.Copy(state.Seed["info"])));

            app.MapGet("login/checkProgress", () =>
            {
                var error = (string)state.Seed["progressError"] ?? "";
                return Wire.Json(new JsonObject { ["status"] = error.Length == 0 ? "ok" : "error", ["error"] = error });
            });

            app.MapGet("login/loginMethod", () => Wire.Json(new JsonObject
            {
                ["SAML_active"] = Wire.Copy(state.Seed["info"]["SAML_active"]),
                ["SAML_environment"] = (string)state.Seed["samlEnvironment"] ?? "",
                ["pwvergessen"] = Wire.Copy(state.Seed["forgotPassword"])
            }));

            app.MapGet("login/nounce", (HttpRequest r) =>
            {
                var (nonce, salt, index) = state.IssueNonce(Wire.Query(r, "user"));
                return Wire.Json(new JsonObject { ["nounce"] = nonce, ["salt"] = salt, ["index"] = index });
            });

            app.MapPost("login/logonAsEmployee", async (HttpRequest r) => Logon(state, await Wire.Body(r)));
            app.MapPost("login/logonAsManager", async (HttpRequest r) => Logon(state, await Wire.Body(r)));

            app.MapGet("label/labels", (HttpRequest r) =>
            {
                var wanted = new[] { Wire.Query(r, "userLanguage"), Wire.Query(r, "sysLanguage"), (string)state.Seed["defaultLanguage"] }
                    .Where(l => !string.IsNullOrEmpty(l)).ToList();
                // The user's language first; ids it lacks come from the system language.
                var labels = state.Seed["labels"].AsArray().Select(l => l.AsObject())
                    .Where(l => wanted.Contains((string)l["language"], StringComparer.OrdinalIgnoreCase))
                    .OrderBy(l => wanted.FindIndex(w => string.Equals(w, (string)l["language"], StringComparison.OrdinalIgnoreCase)))
                    .GroupBy(l => (int)l["labelId"]).Select(g => Wire.Copy(g.First()));
                return Wire.Json(new JsonObject { ["labels"] = new JsonArray(labels.ToArray()) });
            });

            app.MapGet("travel/TravelElements", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(Wire.Copy(user["travelElements"]) ?? new JsonObject())));

            app.MapPost("login/logout", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                var closed = state.CloseSession(Wire.Session(r, body));
                return Wire.Json(new JsonObject { ["status"] = closed ? "ok" : "error", ["message"] = closed ? "Abgemeldet" : "Keine offene Session" });
            });

            app.MapPost("data/updateFirebaseToken", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                var oldToken = (string)body["oldToken"];
                var user = state.Users.FirstOrDefault(u => oldToken != null && (string)u["firebaseId"] == oldToken);
                if (user == null)
                {
                    return Wire.Refusal("Unbekannter Token");
                }
                user["firebaseId"] = (string)body["newToken"];
                return Wire.Json(new JsonObject { ["status"] = "ok", ["message"] = "Token aktualisiert" });
            });
        }

        /// <summary>
        /// Checks the proof against the stored hash; the answer is the user's profile with a new session.
        /// </summary>
        private static IResult Logon(MiddlewareState state, JsonObject body)
        {
            var data = body["data"] as JsonObject ?? new JsonObject();
            var user = state.User((string)data["NORTAFENUser"]);
            if (user == null || !state.CheckProof(user, (string)data["DPWpass"]))
            {
                return Wire.Error(WrongLogin);
            }
            if (data["FirebaseId"] != null)
            {
                user["firebaseId"] = (string)data["FirebaseId"];
            }
            var answer = Wire.Copy(user["profile"]).AsObject();
            answer["email"] = (string)user["email"];
            answer["sessionid"] = state.OpenSession(user);
            answer["expiration"] = state.SessionMinutes;
            return Wire.Json(answer);
        }
    }
}
