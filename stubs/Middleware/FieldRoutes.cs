// Part of the stand-in for the middleware: the field definitions of 002's dynamic forms (refund
// categories and their sub-fields, accounting, travel sections, drive times, km book,
// retrenchments) and the look-ups their fields name (pick-lists, number plates and last mileage,
// currency rates).
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    public static class FieldRoutes
    {
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The expense categories for a country (the user's trip country when none is sent)
            // and a type (a bill of a travel asks for "reise", a plain expense bill for none).
            app.MapGet("expense/FieldsOfCategory", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var country = Wire.Query(r, "country") ?? (string)user["profile"]["tripCountry"];
                var type = string.IsNullOrEmpty(Wire.Query(r, "type")) ? "spesen" : Wire.Query(r, "type");
                var categories = Definitions(state, "categories").AsArray().Select(c => c.AsObject())
                    .Where(c => Allows(c, "countries", country) && Allows(c, "types", type))
                    .Select(c =>
                    {
                        var category = Wire.Copy(c).AsObject();
                        category.Remove("countries");
                        category.Remove("types");
                        return (JsonNode)category;
                    });
                return Wire.Json(new JsonObject { ["Kategorien"] = new JsonArray(categories.ToArray()) });
            }));

            // The fields of an expense type: the type itself, read-only, then the type's own fields.
            app.MapGet("expense/SubFields", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var expenseType = Wire.Query(r, "expenseType") ?? "";
                if (Definitions(state, "subFields")[expenseType] is not JsonArray fields)
                {
                    return Wire.Text(StatusCodes.Status404NotFound, $"Unbekannte Spesenart {expenseType}");
                }
                var typeField = ExpenseTypeField(state);
                var type = new JsonObject
                {
                    ["name"] = "spesa", ["label"] = (string)typeField?["label"], ["type"] = "character",
                    ["format"] = "x(10)", ["readonly"] = "yes", ["initial"] = expenseType
                };
                return Wire.Json(new JsonObject { ["eingabefelder"] = new JsonArray(new JsonNode[] { type }.Concat(fields.Select(Wire.Copy)).ToArray()) });
            }));

            app.MapGet("expense/FieldsOfAccounting", (HttpRequest r) => Wire.ForUser(state, r, null,
                user => Form(state, "accounting", Wire.Query(r, "type"))));
            app.MapGet("travel/FieldsOfTripHistory", (HttpRequest r) => Wire.ForUser(state, r, null, user => Form(state, "tripHistory")));
            app.MapGet("travel/FieldsOfTripTimes", (HttpRequest r) => Wire.ForUser(state, r, null, user => Form(state, "tripTimes")));
            app.MapGet("travel/FieldsOfKMBook", (HttpRequest r) => Wire.ForUser(state, r, null, user => Form(state, "kmBook")));
            app.MapGet("travel/FieldsOfRetrenchment", (HttpRequest r) => Wire.ForUser(state, r, null, user => Form(state, "retrenchment")));

            // Pick-lists of label and value pairs. Pickers send only the session, so expense/Param
            // and expense/Data know their list only when the caller sends its name.
            app.MapGet("expense/Projects", (HttpRequest r) => Wire.ForUser(state, r, null, user => PickList(state, "projects")));
            app.MapGet("expense/Param", (HttpRequest r) => Wire.ForUser(state, r, null, user => PickList(state, "params", Wire.Query(r, "param"))));
            app.MapGet("expense/Data", (HttpRequest r) => Wire.ForUser(state, r, null, user => PickList(state, "collections", Wire.Query(r, "collectionName"))));
            // A table definition is a JSON object that names its table.
            app.MapGet("expense/DataByTableDefinition", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                string table = null;
                try
                {
                    table = (string)JsonNode.Parse(Wire.Query(r, "tableDefinition") ?? "")?["table"];
                }
                catch (System.Text.Json.JsonException)
                {
                }
                return table == null ? Wire.Text(StatusCodes.Status400BadRequest, "Ungültige Tabellendefinition") : PickList(state, "tables", table);
            }));

            // The user's cars.
            app.MapGet("kmbook/Licenceplates", (HttpRequest r) => Wire.ForUser(state, r, null, user => Wire.Json(new JsonObject
            {
                ["Kennzeichen"] = new JsonArray(BoardRoutes.List(user, "cars").Select(c => (JsonNode)(string)c["kennzeichen"]).ToArray())
            })));

            // The last mileage of a car: the highest new reading of the km-book lines of the user's
            // receipts for that plate (up to the date, when one is sent), at least the car's own.
            app.MapGet("kmbook/Km", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var plate = Wire.Query(r, "licenceplate");
                var car = BoardRoutes.List(user, "cars").FirstOrDefault(c => (string)c["kennzeichen"] == plate);
                if (car == null)
                {
                    return Wire.Error($"Das Kennzeichen {plate} ist nicht bekannt.");
                }
                var until = DateTime.TryParseExact(Wire.Query(r, "date"), "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : DateTime.MaxValue;
                var lines = BoardRoutes.List(user, "receipts").SelectMany(b => (b["detail"]?["spesen"] as JsonArray ?? new JsonArray()).Select(l => l.AsObject()))
                    .Where(l => (string)l["kennz"] == plate && (!DateTime.TryParseExact((string)l["abfahrtd"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var driven) || driven <= until));
                var km = lines.Select(l => int.TryParse((string)l["kmneu"], out var n) ? n : 0).Append((int)car["km"]).Max();
                return Wire.Json(new JsonObject { ["kmalt"] = km.ToString("#,0", German) });
            }));

            // Units of the currency to one euro, as a German decimal.
            app.MapGet("travel/CurrencyConversionRate", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                var currency = Wire.Query(r, "currency") ?? "";
                var rate = (string)state.Seed["currencyRates"]?[currency];
                return rate == null ? Wire.Error($"Für die Währung {currency} ist kein Kurs hinterlegt.") : Wire.Json(new JsonObject { ["rate"] = rate });
            }));
        }

        private static JsonNode Definitions(MiddlewareState state, string name) => state.Seed["fields"]?[name];

        /// <summary>
        /// The categories' expense type field ("spesa"), a pick-list of the types' values and labels.
        /// </summary>
        public static JsonNode ExpenseTypeField(MiddlewareState state)
            => Definitions(state, "categories").AsArray().SelectMany(c => c["eingabefelder"].AsArray()).FirstOrDefault(f => (string)f["name"] == "spesa");

        /// <summary>
        /// True when the category names no such list or the list holds the value.
        /// </summary>
        private static bool Allows(JsonObject category, string list, string value)
        {
            return category[list] is not JsonArray values || values.Any(v => string.Equals((string)v, value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A form definition from the seed, one per type where the seed keeps several.
        /// </summary>
        private static IResult Form(MiddlewareState state, string name, string type = null)
        {
            var form = Definitions(state, name);
            if (type != null)
            {
                form = form?[type];
            }
            return form == null ? Wire.Text(StatusCodes.Status404NotFound, $"Keine Felder für {name} {type}") : Wire.Json(Wire.Copy(form));
        }

        private static IResult PickList(MiddlewareState state, string name, string key = null)
        {
            var list = state.Seed["pickLists"]?[name];
            if (key != null || list is JsonObject)
            {
                list = list?[key ?? ""];
            }
            return list is JsonArray ? Wire.Json(Wire.Copy(list)) : Wire.Text(StatusCodes.Status404NotFound, $"Keine Auswahlliste {key ?? name}");
        }
    }
}
