// Part of the stand-in for the middleware: 002's time jobs, the arrive and leave bookings of the
// dashboard.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    /// <summary>
    /// A user's time bookings are pairs ("timeBookings") of an arrival and a leave: rowid, datum
    /// (dd.MM.yyyy), zvon and zbis (HH:mm), zbisdat when the leave falls on a later day, the reasons
    /// zvonabw and zbisabw, and the positions the app sent (zvongps, zbisgps).
    /// </summary>
    public static class TimeRoutes
    {
        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The arrive/leave info line from the user's last booking; "present" is an open pair.
            app.MapGet("time/lastBooking", (HttpRequest r) => Wire.ForUser(state, r, null, user => Wire.Json(LastBooking(state, user))));

            app.MapGet("time/reasonsArrive", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(new JsonObject { ["data"] = Wire.Copy(state.Seed["reasonsArrive"]) ?? new JsonArray() })));
            app.MapGet("time/reasonsLeave", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(new JsonObject { ["data"] = Wire.Copy(state.Seed["reasonsLeave"]) ?? new JsonArray() })));

            // K opens a pair at the date and time sent; G closes the last pair while it is open, or
            // else stands alone.
            app.MapPost("time/create", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    var data = body["data"] as JsonObject ?? new JsonObject();
                    if (!DateTime.TryParseExact((string)data["datum"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)
                        || !TimeSpan.TryParseExact((string)data["uhrzeit"], "hh\\:mm", CultureInfo.InvariantCulture, out var time))
                    {
                        return Wire.Text(StatusCodes.Status400BadRequest, "Datum oder Uhrzeit fehlt.");
                    }
                    var arrive = (string)data["aktion"] == "K";
                    var side = arrive ? "zvon" : "zbis";
                    lock (user)
                    {
                        var last = Last(user);
                        var pair = !arrive && last != null && IsOpen(last) ? last : null;
                        if (pair == null)
                        {
                            pair = new JsonObject { ["rowid"] = NewRowId(), ["datum"] = day.ToString("dd.MM.yyyy"), ["zvon"] = "", ["zbis"] = "" };
                            Pairs(user).Add(pair);
                        }
                        else if ((string)pair["datum"] != day.ToString("dd.MM.yyyy"))
                        {
                            pair["zbisdat"] = day.ToString("dd.MM.yyyy");
                        }
                        pair[side] = time.ToString("hh\\:mm");
                        pair[side + "abw"] = (string)data["abw"] ?? "";
                        pair[side + "gps"] = (string)data["gps"];
                    }
                    var answer = LastBooking(state, user);
                    answer["status"] = "ok";
                    answer["datum"] = (string)data["datum"];
                    answer["VonAbw"] = (string)Last(user)["zvonabw"] ?? "";
                    answer["BisAbw"] = (string)Last(user)["zbisabw"] ?? "";
                    return Wire.Json(answer);
                });
            });

            app.MapGet("time/TimeAttestPeriodInformation", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(Wire.Copy(user["timeAttestPeriod"]) ?? new JsonObject { ["zng"] = false })));

            // The last activity recording; one without an end can be stopped.
            app.MapGet("activityRecording/lastBooking", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var answer = Wire.Copy(BoardRoutes.List(user, "activityBookings").LastOrDefault()) as JsonObject
                    ?? new JsonObject { ["datum"] = "", ["von"] = "", ["bis"] = "" };
                answer["status"] = "ok";
                answer["abschluss_moeglich"] = (string)answer["von"] != "" && (string)answer["bis"] == "" ? "yes" : "no";
                return Wire.Json(answer);
            }));
        }

        public static JsonArray Pairs(JsonObject user)
        {
            if (user["timeBookings"] is not JsonArray pairs)
            {
                user["timeBookings"] = pairs = new JsonArray();
            }
            return pairs;
        }

        public static string NewRowId()
        {
            return "0x" + Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        /// <summary>
        /// The pair's start (or its end, when it has no start) as a point in time.
        /// </summary>
        public static DateTime When(JsonObject pair)
        {
            var day = DateTime.ParseExact((string)pair["datum"], "dd.MM.yyyy", CultureInfo.InvariantCulture);
            var time = (string)pair["zvon"] is { Length: > 0 } from ? from : (string)pair["zbis"];
            return day + (TimeSpan.TryParse(time, CultureInfo.InvariantCulture, out var at) ? at : TimeSpan.Zero);
        }

        private static bool IsOpen(JsonObject pair)
        {
            return ((string)pair["zvon"] ?? "") != "" && ((string)pair["zbis"] ?? "") == "";
        }

        private static JsonObject Last(JsonObject user)
        {
            return Pairs(user).Select(p => p.AsObject()).OrderBy(When).LastOrDefault();
        }

        private static JsonObject LastBooking(MiddlewareState state, JsonObject user)
        {
            var last = Last(user);
            var from = (string)last?["zvon"] ?? "";
            var until = (string)last?["zbis"] ?? "";
            string text;
            if (last == null)
            {
                text = "Noch keine Buchung vorhanden";
            }
            else if (until == "")
            {
                text = $"Gekommen am {last["datum"]} um {from} Uhr{Reason(state, "reasonsArrive", (string)last["zvonabw"])}";
            }
            else
            {
                text = $"Gegangen am {(string)last["zbisdat"] ?? (string)last["datum"]} um {until} Uhr{Reason(state, "reasonsLeave", (string)last["zbisabw"])}";
            }
            return new JsonObject { ["Text"] = text, ["Von"] = from, ["Bis"] = until };
        }

        private static string Reason(MiddlewareState state, string list, string code)
        {
            var name = (string)(state.Seed[list] as JsonArray)?.FirstOrDefault(a => (string)a["abwcode"] == code)?["besch"];
            return name == null ? "" : $" ({name})";
        }
    }
}
