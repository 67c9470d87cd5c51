// Part of the stand-in for the middleware: 002's time attests, the one of the month that is open on
// the dashboard with its forwarding, and the archive of the forwarded ones, all as PDFs of the user's
// time bookings.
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
    /// The archive is the user's "timeAttests" (monat, jahr, Periode, Status, Version, doknr, dokart).
    /// The last month's attest is open until it is forwarded, which archives it.
    /// </summary>
    public static class TimeAttestRoutes
    {
        public static void Map(WebApplication app, MiddlewareState state)
        {
            app.MapGet("time/TimeAttestPeriodInformation", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var month = OpenMonth(user);
                var answer = new JsonObject
                {
                    ["zng"] = month != null, ["pzdn_umbvznw"] = false, ["btngenumb_disabled"] = true, ["btngenumb_button"] = "hide",
                    ["btngenzeitnw_disabled"] = month == null, ["btngenzeitnw_button"] = month == null ? "hide" : "show"
                };
                if (month is DateTime first)
                {
                    answer["monat"] = first.Month;
                    answer["jahr"] = first.Year;
                    answer["periodevon"] = first.ToString("dd.MM.yyyy");
                    answer["periodebis"] = first.AddMonths(1).AddDays(-1).ToString("dd.MM.yyyy");
                    answer["btngenzeitnw_title"] = "Zeitnachweis " + Period(first);
                    answer["btngenzeitnw_besch"] = "Bitte prüfen und zur Genehmigung weiterleiten";
                }
                return Wire.Json(answer);
            }));

            app.MapGet("documents/TimeAttestRequestFile", (HttpRequest r) => Wire.ForUserFile(state, r, user =>
                int.TryParse(Wire.Query(r, "month"), out var month) && int.TryParse(Wire.Query(r, "year"), out var year) && month is >= 1 and <= 12
                    ? Attest(state, user, new DateTime(year, month, 1), "")
                    : Wire.Refusal("Der Zeitnachweis braucht Monat und Jahr.")));

            // Archives the open month's attest as forwarded for approval.
            app.MapPost("time/ForwardTimeAttestForMonth", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    lock (user)
                    {
                        if (OpenMonth(user) is not DateTime month)
                        {
                            return Wire.Refusal("Es ist kein Zeitnachweis zum Weiterleiten offen.");
                        }
                        var archive = user["timeAttests"] as JsonArray ?? new JsonArray();
                        user["timeAttests"] = archive;
                        archive.Add(new JsonObject
                        {
                            ["monat"] = month.Month, ["jahr"] = month.Year, ["Periode"] = Period(month), ["Status"] = "zur Genehmigung", ["Version"] = 1,
                            ["doknr"] = BoardRoutes.List(user, "timeAttests").Select(a => (int)a["doknr"]).DefaultIfEmpty(7300).Max() + 1, ["dokart"] = "pdf"
                        });
                        return Wire.Json(new JsonObject
                        {
                            ["status"] = "ok", ["message"] = $"Der Zeitnachweis {Period(month)} wurde weitergeleitet.", ["Funktion"] = "Zeitnachweis", ["Berechtigung"] = 1,
                            ["Periode von"] = month.ToString("dd.MM.yyyy"), ["Periode bis"] = month.AddMonths(1).AddDays(-1).ToString("dd.MM.yyyy")
                        });
                    }
                });
            });

            app.MapGet("time/TimeAttestArchive", (HttpRequest r) => Wire.ForUser(state, r, null, user => Wire.Json(new JsonObject
            {
                ["Archiv"] = new JsonArray(BoardRoutes.List(user, "timeAttests").OrderByDescending(a => (int)a["jahr"] * 100 + (int)a["monat"]).Select(a => (JsonNode)new JsonObject
                {
                    ["Status"] = (string)a["Status"], ["Periode"] = (string)a["Periode"], ["Version"] = a["Version"].ToString(), ["doknr"] = (int)a["doknr"], ["dokart"] = (string)a["dokart"]
                }).ToArray())
            })));

            app.MapGet("documents/TimeAttestFile", (HttpRequest r) => Wire.ForUserFile(state, r, user =>
            {
                var attest = BoardRoutes.List(user, "timeAttests").FirstOrDefault(a => a["doknr"].ToString() == Wire.Query(r, "doknr"));
                return attest == null
                    ? Wire.Refusal("Diesen Zeitnachweis gibt es nicht.")
                    : Attest(state, user, new DateTime((int)attest["jahr"], (int)attest["monat"], 1), $", Version {attest["Version"]} ({attest["Status"]})");
            }));
        }

        /// <summary>
        /// The month whose attest is open: the last month, until its attest is forwarded.
        /// </summary>
        public static DateTime? OpenMonth(JsonObject user)
        {
            var last = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            return BoardRoutes.List(user, "timeAttests").Any(a => (int)a["jahr"] == last.Year && (int)a["monat"] == last.Month) ? null : last;
        }

        /// <summary>
        /// The month's attest: every pair with its time, and the month's worked, target and balance time.
        /// </summary>
        private static IResult Attest(MiddlewareState state, JsonObject user, DateTime month, string version)
        {
            var profile = user["profile"];
            var pairs = TimeRoutes.Pairs(user).Select(p => p.AsObject())
                .Where(p => DateTime.ParseExact((string)p["datum"], "dd.MM.yyyy", CultureInfo.InvariantCulture) is var day && day.Year == month.Year && day.Month == month.Month)
                .OrderBy(TimeRoutes.When).ToList();
            var days = Enumerable.Range(0, DateTime.DaysInMonth(month.Year, month.Month)).Select(d => month.AddDays(d));
            var target = days.Count(d => d.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)) * ((int?)state.Seed["dailyTargetMinutes"] ?? 480);
            var worked = pairs.Sum(CalendarRoutes.Minutes);
            var lines = new List<string>
            {
                $"{profile["userFullname"]}, Personalnummer {profile["pnr"]}, Firma {profile["fnr"]}",
                $"Zeitraum {month:dd.MM.yyyy} bis {month.AddMonths(1).AddDays(-1):dd.MM.yyyy}{version}", ""
            };
            lines.AddRange(pairs.Select(p => $"{p["datum"]}  {p["zvon"]} - {p["zbis"]}  {CalendarRoutes.Hours(CalendarRoutes.Minutes(p))} Std."));
            lines.Add("");
            lines.Add($"Ist {CalendarRoutes.Hours(worked)} Std., Soll {CalendarRoutes.Hours(target)} Std., Saldo {CalendarRoutes.Hours(worked - target)} Std.");
            return Results.Bytes(Pdf.Make("Zeitnachweis " + Period(month), lines), "application/pdf");
        }

        private static string Period(DateTime month)
        {
            return month.ToString("MM'/'yyyy", CultureInfo.InvariantCulture);
        }
    }
}
