// Part of the stand-in for the middleware: 002's calendar ("my times"), the user's time booking pairs
// by month and day, their day balances, and the form that creates, changes and deletes a pair.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    /// <summary>
    /// Works on the pairs of <see cref="TimeRoutes"/>. A day is editable from the first day of the month
    /// whose time attest is still open (or else of this month) up to today; a weekday's target time is
    /// the seed's "dailyTargetMinutes".
    /// </summary>
    public static class CalendarRoutes
    {
        private const string Day = "dd.MM.yyyy";
        private const int Permission = 4;

        private static readonly string[] PairFields = { "genid", "zvondat", "zvonabw", "zbisdat", "zbisabw", "abw", "abw_besch", "kst", "zusatz01", "zusatz02", "zusatz03", "zusatz04", "zusatz05", "projekt", "paket", "kommentar" };

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The days of the month with bookings, and those whose pair lacks its leave.
            app.MapGet("time/MyTimesInfoOfMonth", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var first = new DateTime(Wire.Number(r, "year"), Wire.Number(r, "month"), 1);
                var pairs = Of(user, p => p.Day.Year == first.Year && p.Day.Month == first.Month);
                var profile = user["profile"];
                return Wire.Json(new JsonObject
                {
                    ["fnr"] = long.Parse((string)profile["fnr"] ?? "0"), ["pnr"] = long.Parse((string)profile["pnr"] ?? "0"),
                    ["monat"] = first.Month, ["jahr"] = first.Year, ["Funktion"] = "MeineZeiten", ["Berechtigung"] = Permission,
                    ["Datum Von"] = first.ToString(Day), ["Datum Bis"] = first.AddMonths(1).AddDays(-1).ToString(Day),
                    ["SchemaInfo"] = (string)user["balanceSchema"] ?? "",
                    ["Fehler"] = Days(pairs.Where(p => Missing(p.Pair, p.Day))),
                    ["Hinweis"] = new JsonArray(), ["Information"] = new JsonArray(), ["Genehmigung"] = new JsonArray(),
                    ["Buchungen"] = Days(pairs), ["Sondertage"] = new JsonArray(), ["Sonstiges"] = new JsonArray(),
                    ["status"] = "ok", ["message"] = ""
                });
            }));

            // The day's pairs, what is wrong with them, and the day's worked, target and balance time.
            app.MapGet("time/MyTimesOfDay", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var day = new DateTime(Wire.Number(r, "year"), Wire.Number(r, "month"), Wire.Number(r, "day"));
                var pairs = Of(user, p => p.Day == day).OrderBy(p => TimeRoutes.When(p.Pair)).ToList();
                var worked = pairs.Sum(p => Minutes(p.Pair));
                var target = day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday ? 0 : (int?)state.Seed["dailyTargetMinutes"] ?? 480;
                var answer = Header(user);
                answer["Datum Von"] = day.ToString(Day);
                answer["Datum Bis"] = day.ToString(Day);
                answer["monat"] = day.Month;
                answer["jahr"] = day.Year;
                answer["tag"] = day.Day;
                answer["Buchungen"] = new JsonArray(pairs.Select(p => (JsonNode)Booking(state, p.Pair)).ToArray());
                answer["Infoliste"] = new JsonArray(pairs.Where(p => Missing(p.Pair, day)).Select(p => (JsonNode)new JsonObject
                {
                    ["rowid"] = (string)p.Pair["rowid"], ["datum"] = day.ToString(Day), ["titel"] = "Fehler",
                    ["meldung"] = $"Zur Kommen-Buchung um {p.Pair["zvon"]} Uhr fehlt die Gehen-Buchung.", ["art"] = "Fehler", ["type"] = "", ["status"] = ""
                }).ToArray());
                answer["Tagessalden"] = new JsonArray(Balance("Ist", worked), Balance("Soll", target), Balance("Saldo", worked - target));
                answer["Sondertage"] = new JsonArray();
                return Wire.Json(answer);
            }));

            app.MapGet("time/MyTimeFields", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(Wire.Copy(state.Seed["timeFields"]) ?? new JsonObject { ["eingabefelder"] = new JsonArray() })));

            app.MapGet("time/TimeBookingPair", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var pair = Find(user, Wire.Query(r, "rowid"));
                if (pair == null)
                {
                    return Wire.Text(StatusCodes.Status404NotFound, "Die Zeitbuchung gibt es nicht.");
                }
                var answer = Header(user);
                foreach (var field in Booking(state, pair))
                {
                    answer[field.Key] = Wire.Copy(field.Value);
                }
                answer["zusatz"] = "";
                return Wire.Json(answer);
            }));

            // A pair with a rowid is changed, one without is created; a pair that breaks a rule is refused. The
            // flags come as JSON booleans.
            app.MapPost("time/TimeBookingPair", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    var data = body["data"] as JsonObject ?? new JsonObject();
                    lock (user)
                    {
                        var pair = Find(user, (string)data["rowid"]);
                        var problem = Check(user, data, pair);
                        if (problem != null)
                        {
                            return Wire.Refusal(problem);
                        }
                        if (pair == null)
                        {
                            pair = new JsonObject { ["rowid"] = TimeRoutes.NewRowId() };
                            TimeRoutes.Pairs(user).Add(pair);
                        }
                        pair["datum"] = (string)data["datum"];
                        pair["zvon"] = Time((string)data["zvon"]);
                        pair["zbis"] = Time((string)data["zbis"]);
                        foreach (var field in PairFields.Concat(new[] { "vormerk", "vortag", "folgetag" }).Where(f => data[f] != null))
                        {
                            pair[field] = data[field].ToString();
                        }
                        return Wire.Json(new JsonObject { ["status"] = "ok", ["message"] = "Die Zeitbuchung wurde gespeichert." });
                    }
                });
            });

            app.MapPost("time/DeleteTimeBookingPair", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    lock (user)
                    {
                        var pair = Find(user, (string)body["data"]);
                        var deleted = pair != null && Editable(user, DateTime.ParseExact((string)pair["datum"], Day, CultureInfo.InvariantCulture))
                            && TimeRoutes.Pairs(user).Remove(pair);
                        return Wire.Json(new JsonObject { ["Funktion"] = "MeineZeiten", ["Berechtigung"] = Permission, ["status"] = deleted ? "ok" : "error" });
                    }
                });
            });
        }

        /// <summary>
        /// The first day the user may still change: the first day of the month whose time attest is open,
        /// else of this month.
        /// </summary>
        public static DateTime EditFrom(JsonObject user)
        {
            return TimeAttestRoutes.OpenMonth(user) ?? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        private static bool Editable(JsonObject user, DateTime day)
        {
            return day >= EditFrom(user) && day <= DateTime.Today;
        }

        /// <summary>
        /// Why the pair can't be stored, or null: its day must be editable, its arrival given and before
        /// its leave (unless the leave is on the next day), and it must not overlap another pair of the day.
        /// </summary>
        private static string Check(JsonObject user, JsonObject data, JsonObject pair)
        {
            if (!DateTime.TryParseExact((string)data["datum"], Day, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || !Editable(user, day))
            {
                return $"Zeitbuchungen sind nur vom {EditFrom(user).ToString(Day)} bis heute möglich.";
            }
            if (!ParseTime((string)data["zvon"], out var from))
            {
                return "Bitte geben Sie die Kommen-Zeit an.";
            }
            var until = ParseTime((string)data["zbis"], out var end) ? end : (TimeSpan?)null;
            if (until <= from && !IsYes(data["folgetag"]?.ToString()))
            {
                return "Die Gehen-Zeit muss nach der Kommen-Zeit liegen.";
            }
            var overlap = Of(user, p => p.Day == day && p.Pair != pair).FirstOrDefault(p =>
                ParseTime((string)p.Pair["zvon"], out var otherFrom) && from < (ParseTime((string)p.Pair["zbis"], out var otherUntil) ? otherUntil : TimeSpan.FromDays(1))
                && otherFrom < (until ?? TimeSpan.FromDays(1)));
            return overlap.Pair == null ? null : $"Die Zeitbuchung überschneidet sich mit der Buchung {overlap.Pair["zvon"]} - {overlap.Pair["zbis"]}.";
        }

        private static JsonObject Header(JsonObject user)
        {
            return new JsonObject
            {
                ["Buchungsart"] = "Zeit", ["Funktion"] = "MeineZeiten", ["Berechtigung"] = Permission,
                ["Bearbeiten Von"] = EditFrom(user).ToString(Day), ["Bearbeiten Bis"] = DateTime.Today.ToString(Day)
            };
        }

        /// <summary>
        /// A pair as the app reads it: every field a string, the reasons with their names.
        /// </summary>
        private static JsonObject Booking(MiddlewareState state, JsonObject pair)
        {
            var booking = new JsonObject { ["rowid"] = (string)pair["rowid"], ["datum"] = (string)pair["datum"], ["zvon"] = (string)pair["zvon"] ?? "", ["zbis"] = (string)pair["zbis"] ?? "" };
            foreach (var field in PairFields)
            {
                booking[field] = (string)pair[field] ?? "";
            }
            booking["zvonabw_besch"] = TimeRoutes.ReasonName(state, "reasonsArrive", (string)pair["zvonabw"]);
            booking["zbisabw_besch"] = TimeRoutes.ReasonName(state, "reasonsLeave", (string)pair["zbisabw"]);
            foreach (var flag in new[] { "vormerk", "vortag", "folgetag" })
            {
                booking[flag] = IsYes((string)pair[flag]) ? "yes" : "no";
            }
            return booking;
        }

        private static (JsonObject Pair, DateTime Day)[] Of(JsonObject user, Func<(JsonObject Pair, DateTime Day), bool> which)
        {
            return TimeRoutes.Pairs(user).Select(p => (p.AsObject(), DateTime.ParseExact((string)p["datum"], Day, CultureInfo.InvariantCulture))).Where(which).ToArray();
        }

        private static JsonObject Find(JsonObject user, string rowId)
        {
            return TimeRoutes.Pairs(user).Select(p => p.AsObject()).FirstOrDefault(p => rowId != null && (string)p["rowid"] == rowId);
        }

        /// <summary>
        /// A pair of an earlier day that has no leave.
        /// </summary>
        private static bool Missing(JsonObject pair, DateTime day)
        {
            return day < DateTime.Today && ((string)pair["zbis"] ?? "") == "";
        }

        public static int Minutes(JsonObject pair)
        {
            if (!ParseTime((string)pair["zvon"], out var from) || !ParseTime((string)pair["zbis"], out var until))
            {
                return 0;
            }
            // The pair's own dates decide whether the leave is on the next day: a leave booked on a
            // later day (zbisdat) or a pair marked folgetag.
            var nextDay = IsYes((string)pair["folgetag"]) || ((string)pair["zbisdat"] ?? "") is var date && date != "" && date != (string)pair["datum"];
            return (int)(until - from).TotalMinutes + (nextDay ? 24 * 60 : 0);
        }

        private static JsonArray Days(IEnumerable<(JsonObject Pair, DateTime Day)> pairs)
        {
            return new JsonArray(pairs.Select(p => p.Day.ToString(Day)).Distinct().Select(d => (JsonNode)d).ToArray());
        }

        private static JsonObject Balance(string name, int minutes)
        {
            return new JsonObject { ["Saldo"] = name, ["Beschreibung"] = name, ["Hintergrundfarbe"] = "", ["Schriftfarbe"] = "", ["Art Minuten"] = "", ["Wert"] = Hours(minutes) };
        }

        /// <summary>
        /// Minutes as hours and minutes, such as "-1:05".
        /// </summary>
        public static string Hours(int minutes)
        {
            return $"{(minutes < 0 ? "-" : "")}{Math.Abs(minutes) / 60}:{Math.Abs(minutes) % 60:D2}";
        }

        private static string Time(string text)
        {
            return ParseTime(text, out var time) ? time.ToString("hh\\:mm") : "";
        }

        private static bool ParseTime(string text, out TimeSpan time)
        {
            return TimeSpan.TryParseExact(text?.Trim(), new[] { "h\\:mm", "hh\\:mm" }, CultureInfo.InvariantCulture, out time);
        }

        private static bool IsYes(string text)
        {
            return text?.Trim().ToLowerInvariant() is "yes" or "true";
        }
    }
}
