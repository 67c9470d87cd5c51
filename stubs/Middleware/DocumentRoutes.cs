// Part of the stand-in for the middleware: the documents (monthly and annual payslips behind the
// payslip password, A1 certificates) and the job ads to recruit from.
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
    /// Answers the document routes from each user's seed JSON. The history lists return JSON sorted
    /// newest first, while the three single-document routes build a small PDF through Pdf.Make.
    /// Each PDF starts with one line naming the person from the profile, followed by text or amount
    /// lines, with amounts in German number format and suffixed EUR. A payslip or annual payslip
    /// flagged as password-protected is only given out after state.CheckProof accepts the pwd query
    /// value; otherwise the route refuses with WrongPassword. Job ads come from the shared seed,
    /// and each copy gets a referral id made of the user's pnr and the ad's objnr.
    /// </summary>
    public static class DocumentRoutes
    {
        public const string WrongPassword = "Das eingegebene Passwort ist falsch.";

        private static readonly CultureInfo German = new CultureInfo("de-DE");

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The monthly payslips, newest first; year 0 and count 0 mean all of them.
            app.MapGet("documents/paySlipHistory", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var year = Wire.Number(r, "year");
                var count = Wire.Number(r, "count");
                var payslips = BoardRoutes.List(user, "payslips").Where(p => year == 0 || (int)p["year"] == year)
                    .OrderByDescending(p => (int)p["year"] * 100 + (int)p["month"]).Take(count > 0 ? count : int.MaxValue)
                    .Select(p => (JsonNode)new JsonObject
                    {
                        ["month"] = (int)p["month"], ["year"] = (int)p["year"], ["pwd"] = (string)p["pwd"],
                        ["besch"] = (string)p["besch"], ["erstellt"] = (string)p["erstellt"], ["gueltig"] = (int)p["gueltig"]
                    });
                return Wire.Json(new JsonObject { ["Payslips"] = new JsonArray(payslips.ToArray()), ["messages"] = new JsonArray() });
            }));

            app.MapGet("documents/payslipByMonthAndYear", (HttpRequest r) => Wire.ForUserFile(state, r, user =>
            {
                var (month, year) = (Wire.Number(r, "month"), Wire.Number(r, "year"));
                var payslip = BoardRoutes.List(user, "payslips").FirstOrDefault(p => (int)p["month"] == month && (int)p["year"] == year);
                if (payslip == null)
                {
                    return Wire.Refusal($"Für {month:00}/{year} liegt kein Nettozettel vor.");
                }
                if ((string)payslip["pwd"] == "yes" && !state.CheckProof(user, Wire.Query(r, "pwd")))
                {
                    return Wire.Refusal(WrongPassword);
                }
                var pay = Lines(payslip["pay"]);
                var lines = Header(user).Append($"Abrechnungsmonat {month:00}/{year}, erstellt am {payslip["erstellt"]}").Append("")
                    .Concat(pay.Select(l => Amount(l.Text, l.Amount))).Append("").Append(Amount("Auszahlungsbetrag", pay.Sum(l => l.Amount)));
                return Results.Bytes(Pdf.Make((string)payslip["besch"], lines), "application/pdf");
            }));

            app.MapGet("documents/annualPaySlipHistory", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var annual = BoardRoutes.List(user, "annualPayslips").OrderByDescending(a => (int)a["Gueltigkeitsjahr"]).Select(a => (JsonNode)new JsonObject
                {
                    ["Zaehler"] = (int)a["Zaehler"], ["Gueltigkeitsjahr"] = (int)a["Gueltigkeitsjahr"],
                    ["Zeitraum_von"] = (string)a["Zeitraum_von"], ["Zeitraum_bis"] = (string)a["Zeitraum_bis"],
                    ["Uebermittelt_Finanzamt"] = (string)a["Uebermittelt_Finanzamt"] ?? "", ["Passwort_erforderlich"] = (bool)a["Passwort_erforderlich"]
                });
                var profile = user["profile"];
                return Wire.Json(new JsonObject
                {
                    ["Mobilgruppe"] = (string)profile["bengrp"], ["Firma"] = long.Parse((string)profile["fnr"]), ["Personalnummer"] = long.Parse((string)profile["pnr"]),
                    ["Funktion"] = "Jahreslohnzettel", ["Berechtigung"] = "1", ["pwd"] = annual.Any(a => (bool)a["Passwort_erforderlich"]),
                    ["AnnualPayslips"] = new JsonArray(annual.ToArray()), ["messages"] = new JsonArray()
                });
            }));

            app.MapGet("documents/annualPaySlip", (HttpRequest r) => Wire.ForUserFile(state, r, user =>
            {
                var annual = BoardRoutes.List(user, "annualPayslips").FirstOrDefault(a => (int)a["Zaehler"] == Wire.Number(r, "count"));
                if (annual == null)
                {
                    return Wire.Refusal("Dieser Jahreslohnzettel liegt nicht vor.");
                }
                if ((bool)annual["Passwort_erforderlich"] && !state.CheckProof(user, Wire.Query(r, "pwd")))
                {
                    return Wire.Refusal(WrongPassword);
                }
                var sent = (string)annual["Uebermittelt_Finanzamt"];
                var lines = Header(user).Append($"Zeitraum {annual["Zeitraum_von"]} bis {annual["Zeitraum_bis"]}")
                    .Append(string.IsNullOrEmpty(sent) ? "Noch nicht an das Finanzamt übermittelt" : $"An das Finanzamt übermittelt am {sent}").Append("")
                    .Concat(Lines(annual["pay"]).Select(l => Amount(l.Text, l.Amount)));
                return Results.Bytes(Pdf.Make($"Jahreslohnzettel {annual["Gueltigkeitsjahr"]}", lines), "application/pdf");
            }));

            // A1 certificates of the user's postings abroad.
            app.MapGet("documents/a1CertificateArchive", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var certificates = BoardRoutes.List(user, "a1Certificates").OrderByDescending(c => (string)c["datum"]).Select(c => (JsonNode)new JsonObject
                {
                    ["paket"] = (string)c["paket"], ["art"] = (string)c["art"], ["art_besch"] = (string)c["art_besch"],
                    ["datum"] = (string)c["datum"], ["doknr"] = (int)c["doknr"]
                });
                return Wire.Json(new JsonObject { ["Meldungen"] = new JsonArray(certificates.ToArray()) });
            }));

            app.MapGet("documents/a1Certificate", (HttpRequest r) => Wire.ForUserFile(state, r, user =>
            {
                var certificate = BoardRoutes.List(user, "a1Certificates").FirstOrDefault(c => (int)c["doknr"] == Wire.Number(r, "documentNr"));
                if (certificate == null)
                {
                    return Wire.Refusal("Diese Bescheinigung liegt nicht vor.");
                }
                var issued = DateTime.ParseExact((string)certificate["datum"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                var lines = Header(user).Append($"Entsendung nach {certificate["ziel"]}, {certificate["land"]}")
                    .Append($"Zeitraum {certificate["von"]} bis {certificate["bis"]}").Append($"Zweck: {certificate["zweck"]}")
                    .Append($"Paket {certificate["paket"]}, ausgestellt am {issued:dd.MM.yyyy}");
                return Results.Bytes(Pdf.Make((string)certificate["art_besch"], lines), "application/pdf");
            }));

            // The company's job ads, each with the user's own referral link to the job portal.
            app.MapGet("documents/jobList", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var portal = (string)state.Seed["jobPortal"];
                var referrer = (string)user["profile"]["pnr"];
                var ads = BoardRoutes.List(state.Seed, "jobAds").Select(a =>
                {
                    var ad = Wire.Copy(a).AsObject();
                    ad["refid"] = $"{referrer}-{a["objnr"]}";
                    ad["reflink"] = $"{portal}{a["objnr"]}?ref={ad["refid"]}";
                    return (JsonNode)ad;
                });
                return Wire.Json(new JsonObject
                {
                    ["status"] = "ok", ["reflink_Uebersicht"] = $"{portal}?ref={referrer}", ["Ausschreibungen"] = new JsonArray(ads.ToArray())
                });
            }));
        }

        private static IEnumerable<string> Header(JsonObject user)
        {
            var profile = user["profile"];
            return new[] { $"{profile["userFullname"]}, Personalnummer {profile["pnr"]}, Firma {profile["fnr"]}" };
        }

        private static List<(string Text, decimal Amount)> Lines(JsonNode pay)
        {
            return (pay as JsonArray ?? new JsonArray()).Select(l => ((string)l["text"], (decimal)l["amount"])).ToList();
        }

        private static string Amount(string text, decimal amount)
        {
            return $"{text}: {amount.ToString("N2", German)} EUR";
        }
    }
}
