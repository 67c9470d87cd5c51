// Part of the stand-in for the middleware: what the dashboard loads when it appears, and the
// balances list.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    public static class BoardRoutes
    {
        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The two header lines; a user the server has none for gets an error status, and the
            // app then shows balances instead.
            app.MapGet("data/additionalInfo", (HttpRequest r) => Wire.ForUser(state, r, null, user => user["headerLines"] is JsonObject lines
                ? Wire.Json(Wire.Copy(lines))
                : Wire.Text(StatusCodes.Status404NotFound, "Für den Benutzer sind keine Kopfzeilen definiert.")));

            app.MapGet("data/balances", (HttpRequest r) => Wire.ForUser(state, r, null, user => Wire.Json(new JsonObject
            {
                ["Schema"] = (string)user["balanceSchema"] ?? "",
                ["Salden"] = Wire.Copy(user["balances"]) ?? new JsonArray()
            })));

            app.MapGet("documents/lastPayslipMonthAndYear", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var last = List(user, "payslips").OrderBy(p => (int)p["year"] * 100 + (int)p["month"]).LastOrDefault();
                return Wire.Json(new JsonObject
                {
                    ["month"] = (int?)last?["month"] ?? 0,
                    ["year"] = (int?)last?["year"] ?? 0,
                    ["isPwdRequired"] = (string)last?["pwd"] ?? "no"
                });
            }));

            // Back-office receipts (typ Spesen or Reise), open ones only when asked with status.
            app.MapGet("expense/ExpenseList", (HttpRequest r) => Wire.ForUser(state, r, null, user => Receipts(user, "Spesen", Wire.Query(r, "status"))));
            app.MapGet("travel/TravelList", (HttpRequest r) => Wire.ForUser(state, r, null, user => Receipts(user, "Reise", Wire.Query(r, "status"))));
        }

        public static JsonObject[] List(JsonObject user, string name)
        {
            return (user[name] as JsonArray ?? new JsonArray()).Select(n => n.AsObject()).ToArray();
        }

        private static IResult Receipts(JsonObject user, string type, string status)
        {
            var receipts = List(user, "receipts").Where(b => (string)b["typ"] == type && (string.IsNullOrEmpty(status) || (string)b["rstatus"] == status))
                .Select(b => Wire.Copy(b).AsObject()).ToArray();
            // The detail (accounting, lines, sections) is expense/ExpenseDetail's answer, not the list's.
            foreach (var receipt in receipts)
            {
                receipt.Remove("detail");
            }
            return Wire.Json(new JsonObject { ["Belege"] = new JsonArray(receipts) });
        }
    }
}
