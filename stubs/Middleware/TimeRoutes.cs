// Part of the stand-in for the middleware: 002's time jobs, the arrive and leave bookings and the
// activity recording of the dashboard (the calendar and the time attests are mapped from here, in their
// own files).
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
        private static readonly string[] ActivityFields = { "kst", "projekt", "paket", "zusatz1", "zusatz2", "zusatz3", "zusatz4", "zusatz5" };

        public static void Map(WebApplication app, MiddlewareState state)
        {
            CalendarRoutes.Map(app, state);
            TimeAttestRoutes.Map(app, state);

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

            // The last activity recording, every field a string; one without an end can be stopped.
            app.MapGet("activityRecording/lastBooking", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(Activity(BoardRoutes.List(user, "activityBookings").LastOrDefault(), "ok", ""))));

            app.MapGet("activityRecording/fieldlistofTimeActivityRecording", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Wire.Json(Wire.Copy(state.Seed["activityFields"]) ?? new JsonObject { ["error"] = "Die Leistungserfassung ist nicht eingerichtet." })));

            // Start (K) opens a recording, a change (KSTW) ends the running one and opens the next,
            // stop (G) ends it; all at the date and time sent.
            app.MapPost("activityRecording/terminalBooking", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    var data = body["data"] as JsonObject ?? new JsonObject();
                    var action = (string)data["aktion"];
                    var day = DateTime.TryParseExact((string)data["datum"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.Today;
                    var time = (string)data["uhrzeit"] ?? DateTime.Now.ToString("HH:mm");
                    lock (user)
                    {
                        var records = user["activityBookings"] as JsonArray ?? new JsonArray();
                        user["activityBookings"] = records;
                        var running = records.LastOrDefault() is JsonObject last && (string)last["bis"] == "" ? last : null;
                        if ((action == "K") == (running != null))
                        {
                            var problem = action == "K" ? "Es läuft bereits eine Leistungserfassung." : "Es läuft keine Leistungserfassung.";
                            return Wire.Json(Activity(running, "error", problem));
                        }
                        if (running != null)
                        {
                            running["bis"] = time;
                        }
                        if (action != "G")
                        {
                            var record = new JsonObject { ["datum"] = day.ToString("dd-MM-yyyy"), ["von"] = time, ["bis"] = "" };
                            foreach (var field in ActivityFields)
                            {
                                record[field] = (string)data[field] ?? "";
                            }
                            records.Add(record);
                        }
                        return Wire.Json(Activity(records.Last().AsObject(), "ok", ""));
                    }
                });
            });

            // A pick-list of project or absence rows, by the query that names it (the pickers send it lower-cased).
            app.MapGet("time/Data", (HttpRequest r) => Wire.ForUser(state, r, null, user => Wire.Json(new JsonObject
            {
                ["data"] = Wire.Copy((state.Seed["timeData"] as JsonObject ?? new JsonObject())
                    .FirstOrDefault(q => string.Equals(q.Key, Wire.Query(r, "nortafenQueryString"), StringComparison.OrdinalIgnoreCase)).Value) ?? new JsonArray()
            })));
        }

        /// <summary>
        /// An activity recording as the app reads it (no recording: empty fields), with the status.
        /// </summary>
        private static JsonObject Activity(JsonObject record, string status, string message)
        {
            var answer = new JsonObject { ["status"] = status, ["message"] = message, ["error"] = "" };
            foreach (var field in new[] { "datum", "von", "bis" }.Concat(ActivityFields))
            {
                answer[field] = (string)record?[field] ?? "";
            }
            answer["abschluss_moeglich"] = (string)answer["von"] != "" && (string)answer["bis"] == "" ? "yes" : "no";
            return answer;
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
            var name = ReasonName(state, list, code);
            return name == "" ? "" : $" ({name})";
        }

        public static string ReasonName(MiddlewareState state, string list, string code)
        {
            return (string)(state.Seed[list] as JsonArray)?.FirstOrDefault(a => (string)a["abwcode"] == code)?["besch"] ?? "";
        }
    }
}
