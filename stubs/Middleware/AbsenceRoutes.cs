// Part of the stand-in for the middleware: absence requests (list with their history, the types
// of the user group, substitutes, the check against the vacation allowance, new requests) and
// sick notes with their pictures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    public static class AbsenceRoutes
    {
        private static readonly CultureInfo German = new CultureInfo("de-DE");

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The user's absence requests; year 0 and an empty status ask for all of them.
            app.MapGet("absence/Absences", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                int.TryParse(Wire.Query(r, "year"), out var year);
                var status = Wire.Query(r, "status");
                var requests = BoardRoutes.List(user, "absences")
                    .Where(a => (year == 0 || Day(a["from"]).Year == year) && (string.IsNullOrEmpty(status) || (string)a["status"] == status))
                    .Select(a => (JsonNode)Request(state, user, a));
                return Wire.Json(new JsonObject { ["VacationRequests"] = new JsonArray(requests.ToArray()) });
            }));

            // Asked without a session: the absence types of a user group.
            app.MapGet("absence/types", (HttpRequest r) => Wire.Json(new JsonObject
            {
                ["absenceTypes"] = new JsonArray(Types(state, Wire.Query(r, "usergroup")).Select(Wire.Copy).ToArray())
            }));

            app.MapGet("absence/substitutions", (HttpRequest r) => Wire.ForUser(state, r, null, user => Wire.Json(new JsonObject
            {
                ["substitutions"] = new JsonArray(Substitutes(state, user).Select(Wire.Copy).ToArray())
            })));

            app.MapPost("absence/checkVacationRequest", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    var absence = Check(state, user, body["data"] as JsonObject, out var refusal);
                    var answer = new JsonObject { ["messages"] = Messages("error", refusal) };
                    if (absence != null)
                    {
                        answer["fromTimeString"] = (string)absence["fromTime"];
                        answer["toTimeString"] = (string)absence["toTime"];
                        answer["days"] = Days(absence);
                        answer["hours"] = (long)Hours(absence);
                        answer["substID"] = (string)absence["substitute"];
                    }
                    return Wire.Json(answer);
                });
            });

            // The same check again, then the request is held with the status "beantragt".
            app.MapPost("absence/create", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    lock (user)
                    {
                        var absence = Check(state, user, body["data"] as JsonObject, out var refusal);
                        if (absence == null)
                        {
                            return Wire.Json(new JsonObject { ["messages"] = Messages("error", refusal) });
                        }
                        Held(user, "absences").Add(absence);
                        return Wire.Json(new JsonObject { ["messages"] = Messages("success", "Ihr Abwesenheitsantrag wurde zur Genehmigung weitergeleitet.") });
                    }
                });
            });

            // The sick note is held with its picture; the answer names the supervisors informed.
            app.MapPost("data/createSickNote", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    var data = body["data"] as JsonObject ?? new JsonObject();
                    if (!TryDay(data["fromdate"], out var from) || !TryDay(data["todate"], out var to) || to < from)
                    {
                        return Wire.Error("Der Zeitraum der Krankmeldung ist ungültig.");
                    }
                    lock (user)
                    {
                        Held(user, "sickNotes").Add(new JsonObject
                        {
                            ["from"] = from.ToString("yyyy-MM-dd"),
                            ["to"] = to.ToString("yyyy-MM-dd"),
                            ["info"] = (string)data["info"] ?? "",
                            ["fileName"] = (string)data["fileName"] ?? "",
                            ["picture"] = (string)data["fileData"] ?? "",
                            ["created"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm")
                        });
                    }
                    return Wire.Json(new JsonObject { ["recipients"] = new JsonArray((user["supervisors"] as JsonArray ?? new JsonArray()).Select(s => (JsonNode)new JsonObject { ["name"] = (string)s }).ToArray()) });
                });
            });
        }

        /// <summary>
        /// The absence the request data asks for, or null with the reason it is refused: a type
        /// of the user's group, both dates in order, the times the type requires (one day, start
        /// before end), a known substitute, and no more vacation days than are left in each year.
        /// </summary>
        private static JsonObject Check(MiddlewareState state, JsonObject user, JsonObject data, out string refusal)
        {
            data ??= new JsonObject();
            var type = Types(state, (string)user["profile"]["bengrp"]).FirstOrDefault(t => (string)t["abwcode"] == (string)data["absence_code"]);
            var fromTime = (string)data["fromtime"] ?? "";
            var toTime = (string)data["totime"] ?? "";
            var substitute = (string)data["substitution"] ?? "";
            var employee = Substitutes(state, user).FirstOrDefault(e => $"{e["fnr"]}/{e["pnr"]}" == substitute);
            refusal = null;
            if (type == null)
            {
                refusal = "Wählen Sie eine Abwesenheitsart aus.";
            }
            else if (!TryDay(data["fromdate"], out var from) || !TryDay(data["todate"], out var to))
            {
                refusal = "Beginn und Ende der Abwesenheit sind Pflichtfelder.";
            }
            else if (to < from)
            {
                refusal = "Das Ende der Abwesenheit liegt vor ihrem Beginn.";
            }
            else if ((string)type["uhrzeit_pflicht"] == "yes" && (fromTime == "" || toTime == ""))
            {
                refusal = $"Für die Abwesenheitsart {type["besch"]} sind die Uhrzeiten Pflichtfelder.";
            }
            else if ((fromTime != "" || toTime != "") && (from != to || !TryTime(fromTime, out var start) || !TryTime(toTime, out var end) || end <= start))
            {
                refusal = "Bitte geben Sie ein gültiges Zeitfenster an einem Tag an.";
            }
            else if (substitute != "" && employee == null)
            {
                refusal = "Die gewählte Vertretung ist nicht bekannt.";
            }
            else
            {
                var name = Name(user);
                var now = DateTime.Now;
                var history = new JsonArray();
                if (!string.IsNullOrWhiteSpace((string)data["info"]))
                {
                    history.Add(Entry("Bemerkung", "Bemerkung", (string)data["info"], name, now));
                }
                if (employee != null)
                {
                    history.Add(Entry("Vertretung", "Vertretung", (string)employee["name"], name, now));
                }
                var absence = new JsonObject
                {
                    ["id"] = "ABW-" + Guid.NewGuid().ToString("N").Substring(0, 8),
                    ["code"] = (string)type["abwcode"],
                    ["from"] = from.ToString("yyyy-MM-dd"),
                    ["to"] = to.ToString("yyyy-MM-dd"),
                    ["fromTime"] = fromTime,
                    ["toTime"] = toTime,
                    ["status"] = "beantragt",
                    ["created"] = now.ToString("yyyy-MM-dd HH:mm"),
                    ["substitute"] = substitute,
                    ["history"] = history
                };
                if (CountsAgainstAllowance(state, absence))
                {
                    foreach (var year in WorkingDays(from, to).GroupBy(d => d.Year))
                    {
                        var left = VacationLeft(state, user, year.Key);
                        if (year.Count() > left)
                        {
                            refusal = $"Ihr Resturlaub {year.Key} reicht nicht aus: beantragt {year.Count()} Tage, verfügbar {left} Tage.";
                            return null;
                        }
                    }
                }
                return absence;
            }
            return null;
        }

        /// <summary>
        /// The user's yearly allowance less the working days of the year that the held vacation
        /// requests take, rejected and cancelled ones aside.
        /// </summary>
        public static int VacationLeft(MiddlewareState state, JsonObject user, int year)
        {
            var taken = BoardRoutes.List(user, "absences")
                .Where(a => CountsAgainstAllowance(state, a) && (string)a["status"] != "abgelehnt" && (string)a["status"] != "storniert")
                .Sum(a => WorkingDays(Day(a["from"]), Day(a["to"])).Count(d => d.Year == year));
            return ((int?)user["vacationDays"] ?? 0) - taken;
        }

        private static bool CountsAgainstAllowance(MiddlewareState state, JsonObject absence)
        {
            return (state.Seed["vacationCodes"] as JsonArray ?? new JsonArray()).Any(c => (string)c == (string)absence["code"]);
        }

        /// <summary>
        /// An absence as the app's VacationRequest reads it.
        /// </summary>
        private static JsonObject Request(MiddlewareState state, JsonObject user, JsonObject absence)
        {
            var profile = user["profile"].AsObject();
            var name = ((string)profile["userDesc"] ?? "").Split(", ");
            var created = DateTime.ParseExact((string)absence["created"], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            var code = (string)absence["code"];
            var type = Types(state, (string)profile["bengrp"]).FirstOrDefault(t => (string)t["abwcode"] == code);
            return new JsonObject
            {
                ["fart"] = "abwantrag",
                ["apuebgenrowid"] = (string)absence["id"],
                ["abw"] = code,
                ["abw_besch"] = (string)type?["besch"] ?? code,
                ["datumvon"] = Day(absence["from"]).ToString("dd-MM-yyyy"),
                ["datumbis"] = Day(absence["to"]).ToString("dd-MM-yyyy"),
                ["uhrzeitvon"] = (string)absence["fromTime"] ?? "",
                ["uhrzeitbis"] = (string)absence["toTime"] ?? "",
                ["tage"] = Days(absence).ToString(),
                ["stunden"] = Hours(absence).ToString("0.00", German),
                ["statusgen"] = (string)absence["status"],
                ["eindat"] = created.ToString("dd-MM-yyyy"),
                ["einzeit"] = created.ToString("HH:mm"),
                ["ben"] = (string)profile["user"],
                ["nachname"] = name[0],
                ["vorname"] = name.Length > 1 ? name[1] : "",
                ["fdatum"] = "",
                ["ziel"] = "",
                ["kst_besch"] = (string)profile["costcenter"] ?? "",
                ["kosten"] = "",
                ["periode"] = "",
                ["abwantragdetail"] = Wire.Copy(absence["history"]) ?? new JsonArray()
            };
        }

        /// <summary>
        /// Working days (Monday to Friday) of a whole-day absence; an absence with times takes hours.
        /// </summary>
        private static int Days(JsonObject absence)
        {
            return (string)absence["fromTime"] != "" ? 0 : WorkingDays(Day(absence["from"]), Day(absence["to"])).Count();
        }

        private static double Hours(JsonObject absence)
        {
            return TryTime((string)absence["fromTime"], out var start) && TryTime((string)absence["toTime"], out var end) ? (end - start).TotalHours : 0;
        }

        private static IEnumerable<DateTime> WorkingDays(DateTime from, DateTime to)
        {
            for (var day = from; day <= to; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    yield return day;
                }
            }
        }

        private static IEnumerable<JsonObject> Types(MiddlewareState state, string group)
        {
            return (state.Seed["absenceTypes"]?[group ?? ""] as JsonArray ?? new JsonArray()).Select(t => t.AsObject());
        }

        /// <summary>
        /// The employees of the user's firm, the user aside.
        /// </summary>
        private static IEnumerable<JsonObject> Substitutes(MiddlewareState state, JsonObject user)
        {
            var profile = user["profile"];
            return (state.Seed["employees"] as JsonArray ?? new JsonArray()).Select(e => e.AsObject())
                .Where(e => e["fnr"]?.ToString() == (string)profile["fnr"] && e["pnr"]?.ToString() != (string)profile["pnr"]);
        }

        /// <summary>
        /// The user as history entries name people: surname, then first name.
        /// </summary>
        private static string Name(JsonObject user)
        {
            return ((string)user["profile"]["userDesc"] ?? "").Replace(",", "");
        }

        private static JsonObject Entry(string kind, string title, string subtitle, string user, DateTime at)
        {
            return new JsonObject
            {
                ["art"] = kind, ["title"] = title, ["subtitle"] = subtitle, ["benutzer"] = user,
                ["datum"] = at.ToString("dd-MM-yyyy"), ["uhrzeit"] = at.ToString("HH:mm")
            };
        }

        private static JsonArray Messages(string type, string text)
        {
            return text == null ? new JsonArray() : new JsonArray(new JsonObject { ["type"] = type, ["msg"] = text, ["fields"] = new JsonArray() });
        }

        private static JsonArray Held(JsonObject user, string name)
        {
            if (!(user[name] is JsonArray list))
            {
                user[name] = list = new JsonArray();
            }
            return list;
        }

        private static DateTime Day(JsonNode node)
        {
            return DateTime.ParseExact((string)node, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static bool TryDay(JsonNode node, out DateTime day)
        {
            return DateTime.TryParseExact(node?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
        }

        private static bool TryTime(string text, out TimeSpan time)
        {
            return TimeSpan.TryParseExact(text ?? "", @"hh\:mm", CultureInfo.InvariantCulture, out time);
        }
    }
}
