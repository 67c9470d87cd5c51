// Part of the stand-in for the middleware: travel and expense drafts (the items the app edits, kept
// as it sent them, and their pictures) and forwarding a draft into a back-office receipt, whose
// pictures become its documents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    public static class RefundRoutes
    {
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The user's drafts, a JSON array.
            app.MapGet("expense/Expenses", (HttpRequest r) => Wire.ForUser(state, r, null, user => Drafts(state, user, "expense")));
            app.MapGet("travel/Travels", (HttpRequest r) => Wire.ForUser(state, r, null, user => Drafts(state, user, "travel")));

            app.MapPost("expense/Expense", async (HttpRequest r) => Save(state, r, await Wire.Body(r), "expense"));
            app.MapPost("travel/Travel", async (HttpRequest r) => Save(state, r, await Wire.Body(r), "travel"));
            app.MapPost("expense/DeleteExpense", async (HttpRequest r) => Delete(state, r, await Wire.Body(r), "expense"));
            app.MapPost("travel/DeleteTravel", async (HttpRequest r) => Delete(state, r, await Wire.Body(r), "travel"));

            // The pictures of a draft of either type, one list per bill; always one entry.
            app.MapGet("expense/Pictures", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                lock (state)
                {
                    var draft = Draft(user, null, Wire.Query(r, "id"));
                    return draft == null ? Missing(Wire.Query(r, "id")) : Wire.Json(new JsonArray(new JsonObject
                    {
                        ["user"] = (string)user["email"],
                        ["id"] = (string)draft["id"],
                        ["item"] = new JsonObject { ["expensePictures"] = Wire.Copy(draft["pictures"]) ?? new JsonArray() }
                    }));
                }
            }));

            app.MapPost("expense/Pictures", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    lock (state)
                    {
                        var draft = Draft(user, null, (string)body["id"]);
                        if (draft == null)
                        {
                            return Missing((string)body["id"]);
                        }
                        draft["pictures"] = Wire.Copy(body["item"]?["expensePictures"]) ?? new JsonArray();
                        return Wire.Json(new JsonObject { ["id"] = (string)draft["id"] });
                    }
                });
            });

            app.MapPost("expense/forward", async (HttpRequest r) => Forward(state, r, await Wire.Body(r), "expense"));
            app.MapPost("travel/forward", async (HttpRequest r) => Forward(state, r, await Wire.Body(r), "travel"));
        }

        private static IResult Drafts(MiddlewareState state, JsonObject user, string type)
        {
            lock (state)
            {
                var drafts = BoardRoutes.List(user, "drafts").Where(d => (string)d["type"] == type)
                    .Select(d => (JsonNode)new JsonObject { ["user"] = (string)user["email"], ["id"] = (string)d["id"], ["item"] = Wire.Copy(d["item"]) });
                return Wire.Json(new JsonArray(drafts.ToArray()));
            }
        }

        /// <summary>
        /// The user's draft with the id, of the type unless it is null.
        /// </summary>
        private static JsonObject Draft(JsonObject user, string type, string id)
        {
            return BoardRoutes.List(user, "drafts").FirstOrDefault(d => (string)d["id"] == id && (type == null || (string)d["type"] == type));
        }

        private static IResult Missing(string id) => Wire.Text(StatusCodes.Status404NotFound, $"Der Entwurf {id} ist nicht vorhanden.");

        /// <summary>
        /// Stores the item under the draft's id; a new draft (no id) gets one.
        /// </summary>
        private static IResult Save(MiddlewareState state, HttpRequest request, JsonObject body, string type)
        {
            return Wire.ForUser(state, request, body, user =>
            {
                if (body["item"] is not JsonObject item)
                {
                    return Wire.Error("Der Entwurf hat keinen Inhalt.");
                }
                lock (state)
                {
                    var id = (string)body["id"];
                    var draft = string.IsNullOrEmpty(id) ? null : Draft(user, type, id);
                    if (draft == null)
                    {
                        id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N").Substring(0, 12) : id;
                        draft = new JsonObject { ["type"] = type, ["id"] = id, ["pictures"] = new JsonArray() };
                        user["drafts"] ??= new JsonArray();
                        user["drafts"].AsArray().Add(draft);
                    }
                    draft["item"] = Wire.Copy(item);
                    return Wire.Json(new JsonObject { ["id"] = id });
                }
            });
        }

        private static IResult Delete(MiddlewareState state, HttpRequest request, JsonObject body, string type)
        {
            return Wire.ForUser(state, request, body, user =>
            {
                lock (state)
                {
                    var draft = Draft(user, type, (string)body["id"]);
                    if (draft == null)
                    {
                        return Missing((string)body["id"]);
                    }
                    user["drafts"].AsArray().Remove(draft);
                    return Wire.Json(new JsonObject { ["message"] = $"Der Entwurf {body["id"]} wurde gelöscht." });
                }
            });
        }

        /// <summary>
        /// Makes the draft a receipt: a new one with the next free belnr, or the checked-out receipt
        /// whose belnr the draft carries as its id. Forwarded for approval it is in approval ("G"),
        /// else open ("S") for NORTAFEN Web. The app deletes the draft afterwards.
        /// </summary>
        private static IResult Forward(MiddlewareState state, HttpRequest request, JsonObject body, string type)
        {
            return Wire.ForUser(state, request, body, user =>
            {
                lock (state)
                {
                    var draft = Draft(user, type, (string)body["id"]);
                    if (draft == null)
                    {
                        return Wire.Json(new JsonObject { ["status"] = "error", ["message"] = $"Der Entwurf {body["id"]} ist nicht vorhanden.", ["fixable"] = false });
                    }
                    var forward = (bool?)body["weiterleiten"] ?? true;
                    user["receipts"] ??= new JsonArray();
                    var receipt = BoardRoutes.List(user, "receipts").FirstOrDefault(b => (string)b["belnr"] == (string)draft["id"]);
                    var belnr = (string)receipt?["belnr"] ?? (Numbers(state, "receipts", "belnr").Append(1000).Max() + 1).ToString();
                    if (receipt == null)
                    {
                        receipt = new JsonObject();
                        user["receipts"].AsArray().Add(receipt);
                    }
                    Fill(state, user, receipt, belnr, type, draft, forward);
                    return Wire.Json(new JsonObject
                    {
                        ["status"] = "ok", ["belnr"] = belnr, ["weiterleiten"] = forward,
                        ["message"] = forward ? $"Beleg {belnr} zur Genehmigung weitergeleitet" : $"Beleg {belnr} in NORTAFEN Web offen"
                    });
                }
            });
        }

        /// <summary>
        /// The receipt's header (the accounting fields and what the lines and sections give) and
        /// its detail as the back office keeps it: kontierung, verlauf, rzlz, spesen and kuerz.
        /// </summary>
        private static void Fill(MiddlewareState state, JsonObject user, JsonObject receipt, string belnr, string type, JsonObject draft, bool forward)
        {
            var item = draft["item"];
            var sections = Lists(item["travelSections"]);
            var bills = Lists(item["expenseBills"]);
            var lines = bills.Concat(Lists(item["kmBookEntries"]).Select(k =>
            {
                k["kategorie"] ??= "kmbuch";
                return k;
            })).ToList();
            Documents(state, user, belnr, lines, bills.Count, draft["pictures"] as JsonArray);
            var total = 0.0;
            for (var i = 0; i < lines.Count; i++)
            {
                var amount = Amount(lines[i], out var inCurrency);
                total += amount;
                lines[i]["nr"] = i + 1;
                lines[i]["gesamt"] = amount.ToString("N2", German);
                if (i < bills.Count)
                {
                    lines[i]["betrag"] = inCurrency.ToString("N2", German);
                }
            }

            var header = Fields(item["accounting"]);
            var now = DateTime.Now;
            var first = sections.FirstOrDefault();
            var last = sections.LastOrDefault();
            var dates = lines.Select(l => (string)(l["datum"] ?? l["abfahrtd"])).Where(d => !string.IsNullOrEmpty(d));
            header["fnr"] = int.TryParse((string)user["profile"]["fnr"], out var fnr) ? fnr : 0;
            header["pnr"] = int.TryParse((string)user["profile"]["pnr"], out var pnr) ? pnr : 0;
            header["belnr"] = belnr;
            header["typ"] = type == "travel" ? "Reise" : "Spesen";
            header["typ_besch"] = type == "travel" ? "Reise" : "Spesenbeleg";
            header["rstatus"] = forward ? "G" : "S";
            header["rstatus_besch"] = forward ? "In Genehmigung" : "Offen";
            header["beldatum"] = (string)header["beldatum"] ?? now.ToString("dd.MM.yyyy");
            header["vondat"] = (string)first?["datvon"] ?? (string)header["beldatum"] ?? dates.FirstOrDefault();
            header["zvon"] = (string)first?["zeitvon"] ?? "";
            header["bisdat"] = (string)last?["datbis"] ?? header["vondat"]?.ToString();
            header["zbis"] = (string)last?["zeitbis"] ?? "";
            header["land"] ??= (string)first?["land"] ?? (string)user["profile"]["tripCountry"];
            header["ziel"] ??= (string)first?["ziel"] ?? "";
            if (type == "travel")
            {
                header["rzvondat"] = header["vondat"]?.ToString();
                header["rzvon"] = header["zvon"]?.ToString();
                header["rzbisdat"] = header["bisdat"]?.ToString();
                header["rzbis"] = header["zbis"]?.ToString();
            }
            var mealTypes = FieldRoutes.ExpenseTypeField(state);
            foreach (var bill in bills)
            {
                bill["land"] ??= (string)bill["countryCodeInternalField"] ?? header["land"]?.ToString();
                // A travel's bill carries its date as the section's; a meal bill's type is named by
                // the label of the seed's pick-list.
                bill["datum"] ??= (string)bill["fromDateInternalField"];
                var mealType = (mealTypes?["values"] as JsonArray)?.Select(v => (string)v).ToList().IndexOf((string)bill["spesa"]) ?? -1;
                if (mealType >= 0)
                {
                    bill["spesa_besch"] ??= (string)mealTypes["labels"][mealType];
                }
            }
            header["auszahl"] = total.ToString("N2", German);
            header["fehler"] = false;
            header["fehlertxt"] = "";
            header["locked"] = false;
            header["laed"] = now.ToString("dd.MM.yyyy");
            header["laez"] = now.ToString("HH:mm:ss");

            receipt.Clear();
            foreach (var field in header)
            {
                receipt[field.Key] = Wire.Copy(field.Value);
            }
            receipt["detail"] = new JsonObject
            {
                ["kontierung"] = header,
                ["verlauf"] = new JsonArray(sections.ToArray()),
                ["rzlz"] = new JsonArray(Lists(item["driveTimes"]).Select(d =>
                {
                    d["kategorie"] ??= ((string)d["art"])?.ToLowerInvariant();
                    return d;
                }).ToArray()),
                ["spesen"] = new JsonArray(lines.ToArray()),
                ["kuerz"] = new JsonArray(Lists(item["retrenchments"]).Select(k =>
                {
                    // The meals' labels, which the app shows for the ticked ones.
                    foreach (var meal in Meals(state))
                    {
                        k[(string)meal["name"] + "_besch"] ??= (string)meal["label"];
                    }
                    return k;
                }).ToArray())
            };
        }

        /// <summary>
        /// The bills' pictures become the receipt's documents, each line naming its first by
        /// doknr; a line sent with its doknr keeps that document. Documents of the receipt that no
        /// line names any more are dropped.
        /// </summary>
        private static void Documents(MiddlewareState state, JsonObject user, string belnr, List<JsonObject> lines, int bills, JsonArray pictures)
        {
            user["documents"] ??= new JsonArray();
            var documents = user["documents"].AsArray();
            for (var i = 0; i < bills; i++)
            {
                var images = (pictures != null && i < pictures.Count ? pictures[i] as JsonArray : null) ?? new JsonArray();
                foreach (var image in images.Where(p => !string.IsNullOrEmpty((string)p?["value"])))
                {
                    var doknr = Numbers(state, "documents", "doknr").Append(0).Max() + 1;
                    documents.Add(new JsonObject
                    {
                        ["doknr"] = doknr, ["belnr"] = belnr, ["name"] = (string)image["Name"], ["label"] = (string)image["LabelText"],
                        ["value"] = (string)image["value"]
                    });
                    lines[i]["doknr"] ??= doknr;
                }
            }
            var kept = lines.Select(l => int.TryParse(l["doknr"]?.ToString(), out var n) ? n : 0).ToHashSet();
            foreach (var document in documents.Where(d => (string)d["belnr"] == belnr && !kept.Contains((int)d["doknr"])).ToList())
            {
                documents.Remove(document);
            }
        }

        /// <summary>
        /// A line's amount in euros as the app sums it: "betrag", or "satz" times "anzahl" for
        /// expense allowances, else the "wert" fields, divided by the line's rate; before that
        /// division it is the amount in the line's currency.
        /// </summary>
        private static double Amount(JsonObject line, out double inCurrency)
        {
            double Number(string name) => double.TryParse((string)line[name], NumberStyles.Any, German, out var n) ? n : 0;
            var rate = double.TryParse((string)line["conversionRate"], NumberStyles.Any, CultureInfo.InvariantCulture, out var r) && r != 0 ? r
                : Number("kursumr") != 0 ? Number("kursumr") : 1;
            var amount = (string)line["kategorie"] == "spesen"
                ? (Number("betrag") != 0 ? Number("betrag") : Number("satz") * Number("anzahl"))
                : line.Where(f => f.Key.StartsWith("wert") && !f.Key.EndsWith("_besch")).Sum(f => Number(f.Key));
            inCurrency = amount;
            return Math.Round(amount / rate, 2);
        }

        private static IEnumerable<JsonNode> Meals(MiddlewareState state)
        {
            return (state.Seed["fields"]?["retrenchment"]?["eingabefelder"] as JsonArray ?? new JsonArray()).Where(f => ((string)f["name"]).StartsWith("kuerz"));
        }

        /// <summary>
        /// Field lists ([[Df]]) as objects of their fields.
        /// </summary>
        private static List<JsonObject> Lists(JsonNode lists)
        {
            return (lists as JsonArray ?? new JsonArray()).Select(Fields).ToList();
        }

        /// <summary>
        /// A field list ([Df]) as the back office keeps it: each field's value under its name, and
        /// a display text that differs from the value under the name with "_besch".
        /// </summary>
        private static JsonObject Fields(JsonNode list)
        {
            var fields = new JsonObject();
            foreach (var field in (list as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var name = (string)field["Name"];
                if (string.IsNullOrEmpty(name) || fields.ContainsKey(name))
                {
                    continue;
                }
                var value = field["value"]?.ToString() ?? "";
                fields[name] = value;
                var shown = (string)field["displayValue"];
                if (!string.IsNullOrEmpty(shown) && shown != value)
                {
                    fields[name + "_besch"] = shown;
                }
            }
            return fields;
        }

        /// <summary>
        /// The numbers a key holds in a list of every user, for the next free one.
        /// </summary>
        private static IEnumerable<int> Numbers(MiddlewareState state, string list, string key)
        {
            return state.Users.SelectMany(u => BoardRoutes.List(u, list)).Select(e => int.TryParse(e[key]?.ToString(), out var n) ? n : 0);
        }
    }
}
