// Part of the stand-in for the middleware: the password policy, change and reset by token.
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Middleware
{
    public static class PasswordRoutes
    {
        public static void Map(WebApplication app, MiddlewareState state)
        {
            app.MapGet("password/settings", (HttpRequest r) =>
            {
                var session = Wire.Session(r);
                if (session != null && state.UserForSession(session) == null)
                {
                    return Wire.Forbidden();
                }
                return state.User(Wire.Query(r, "user")) == null
                    ? Wire.Text(StatusCodes.Status404NotFound, "Unbekannter Benutzer")
                    : Wire.Json(Wire.Copy(state.Seed["passwordPolicy"]));
            });

            app.MapPost("password/requestToken", async (HttpRequest r) =>
            {
                var user = state.User((string)(await Wire.Body(r))["user"]);
                if (user == null)
                {
                    return Status("error", "Für diese E-Mail-Adresse ist kein Benutzer bekannt.");
                }
                state.IssueResetToken(user);
                app.Logger.LogInformation("Mail: {Mail}", state.Outbox.Last());
                return Status("ok", "Ein heute gültiger Sicherheitstoken wurde an Ihre E-Mail-Adresse gesendet.");
            });

            app.MapPost("password/password", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                var byToken = body["token"] != null;
                var user = byToken ? state.User((string)body["user"]) : state.UserForSession(Wire.Session(r, body));
                if (user == null)
                {
                    return byToken ? Status("error", "Der Sicherheitstoken ist ungültig oder abgelaufen.") : Wire.Forbidden();
                }
                var password = (string)body["passwordNew"] ?? "";
                var refusal = Refusal(state, user, password, (string)body["passwordNewRepeat"]);
                if (refusal != null)
                {
                    return Status("error", refusal);
                }
                if (byToken ? !state.TakeResetToken(user, (string)body["token"]) : !state.CheckPassword(user, (string)body["passwordOld"]))
                {
                    return Status("error", byToken ? "Der Sicherheitstoken ist ungültig oder abgelaufen." : "Das aktuelle Passwort ist falsch.");
                }
                state.SetPassword(user, password);
                return Status("ok", "Ihr Passwort wurde geändert.");
            });
        }

        /// <summary>
        /// The server's rules for a new password, from the policy in the seed; null when it passes.
        /// </summary>
        private static string Refusal(MiddlewareState state, JsonObject user, string password, string repeat)
        {
            var policy = state.Seed["passwordPolicy"];
            var minimum = (int?)policy["anzzeichen"] ?? 0;
            var categories = (int?)policy["anzkategorien"] ?? 0;
            if (password != repeat)
            {
                return "Die neuen Passwörter stimmen nicht überein.";
            }
            if (password.Length < minimum)
            {
                return $"Das Passwort muss mindestens {minimum} Zeichen lang sein.";
            }
            if (new[] { "[a-z]", "[A-Z]", "\\d", "\\W" }.Count(p => Regex.IsMatch(password, p)) < categories)
            {
                return $"Das Passwort muss {categories} von 4 Kriterien erfüllen.";
            }
            // The hash scheme takes no password longer than the salt and no character above one byte.
            if (password.Length > ((string)user["salt"]).Length || password.Any(c => c > 255))
            {
                return "Das Passwort ist zu lang oder enthält unzulässige Zeichen.";
            }
            if (state.WasUsed(user, password, (int?)policy["wiederverwenden"] ?? 1))
            {
                return "Dieses Passwort wurde kürzlich verwendet.";
            }
            return null;
        }

        private static IResult Status(string status, string message)
        {
            return Wire.Json(new JsonObject { ["status"] = status, ["message"] = message });
        }
    }
}
