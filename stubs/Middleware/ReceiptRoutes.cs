// Part of the stand-in for the middleware: the back office's receipts as the app shows and edits
// them: a receipt's detail and its documents, checkout into a draft, lock status, unlock and delete.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Middleware
{
    public static class ReceiptRoutes
    {
        // Keys of a receipt line that the back office computes; a draft does not carry them.
        private static readonly string[] Computed = { "nr", "gesamt", "doknr", "dokpfad" };

        public static void Map(WebApplication app, MiddlewareState state)
        {
            // The receipt's accounting, sections, drive times, lines and retrenchments (travels too).
            app.MapGet("expense/ExpenseDetail", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                lock (state)
                {
                    var receipt = Receipt(user, Wire.Query(r, "billNr"));
                    return receipt == null ? Missing(Wire.Query(r, "billNr")) : Wire.Json(Wire.Copy(receipt["detail"]));
                }
            }));

            // A line's picture as the image bytes it was sent as.
            app.MapGet("documents/expenseFile", (HttpRequest r) => Wire.ForUserFile(state, r, user =>
            {
                lock (state)
                {
                    var document = BoardRoutes.List(user, "documents").FirstOrDefault(d => d["doknr"]?.ToString() == Wire.Query(r, "documentNr"));
                    var value = (string)document?["value"] ?? "";
                    var data = value.IndexOf("base64,", StringComparison.Ordinal);
                    return data < 0
                        ? Wire.Refusal($"Das Dokument {Wire.Query(r, "documentNr")} ist nicht vorhanden.")
                        : Results.Bytes(Convert.FromBase64String(value.Substring(data + 7)), value.Substring(5, value.IndexOf(';') - 5));
                }
            }));

            // Asked before a checked-out draft opens: is its receipt still there and still locked?
            app.MapGet("expense/lockStatus", (HttpRequest r) => Wire.ForUser(state, r, null, user =>
            {
                lock (state)
                {
                    var receipt = Receipt(user, Wire.Query(r, "billNr"));
                    return receipt == null
                        ? Wire.Refusal($"Der Beleg {Wire.Query(r, "billNr")} ist in NORTAFEN nicht mehr vorhanden.")
                        : Wire.Json(new JsonObject { ["locked"] = (bool)receipt["locked"], ["status"] = "ok", ["message"] = "" });
                }
            }));

            app.MapPost("expense/checkout", async (HttpRequest r) => Checkout(state, r, await Wire.Body(r)));
            app.MapPost("expense/unlock", async (HttpRequest r) => Unlock(state, r, await Wire.Body(r)));
            app.MapPost("travel/unlock", async (HttpRequest r) => Unlock(state, r, await Wire.Body(r)));

            // Deletes the receipt of a checked-out draft with its documents; the app then deletes the draft.
            app.MapPost("expense/deleteAtNORTAFEN", async (HttpRequest r) =>
            {
                var body = await Wire.Body(r);
                return Wire.ForUser(state, r, body, user =>
                {
                    lock (state)
                    {
                        var receipt = Receipt(user, (string)body["billNr"]);
                        if (receipt == null)
                        {
                            return Wire.Refusal($"Der Beleg {body["billNr"]} ist nicht vorhanden.");
                        }
                        user["receipts"].AsArray().Remove(receipt);
                        foreach (var document in BoardRoutes.List(user, "documents").Where(d => (string)d["belnr"] == (string)receipt["belnr"]))
                        {
                            user["documents"].AsArray().Remove(document);
                        }
                        return Wire.Json(Status("ok", $"Der Beleg {receipt["belnr"]} wurde gelöscht."));
                    }
                });
            });
        }

        private static JsonObject Receipt(JsonObject user, string belnr)
        {
            return BoardRoutes.List(user, "receipts").FirstOrDefault(b => (string)b["belnr"] == belnr);
        }

        private static IResult Missing(string belnr) => Wire.Text(StatusCodes.Status404NotFound, $"Der Beleg {belnr} ist nicht vorhanden.");

        private static JsonObject Status(string status, string message) => new JsonObject { ["status"] = status, ["message"] = message };

        /// <summary>
        /// Locks the receipt and makes it the user's draft under its belnr, its lists built from the
        /// detail by the forms' field definitions and its documents as the bills' pictures. The
        /// draft was never changed (lastChanged is the least date), so leaving it unlocks it.
        /// </summary>
        private static IResult Checkout(MiddlewareState state, HttpRequest request, JsonObject body)
        {
            return Wire.ForUser(state, request, body, user =>
            {
                lock (state)
                {
                    var receipt = Receipt(user, (string)body["billNr"]);
                    if (receipt == null || (bool)receipt["locked"])
                    {
                        return Wire.Refusal(receipt == null ? $"Der Beleg {body["billNr"]} ist nicht vorhanden." : $"Der Beleg {receipt["belnr"]} ist bereits gesperrt.");
                    }
                    var fields = state.Seed["fields"];
                    var travel = (string)receipt["typ"] == "Reise";
                    var detail = receipt["detail"];
                    var lines = (detail["spesen"] as JsonArray ?? new JsonArray()).Select(l => l.AsObject()).ToList();
                    var bills = lines.Where(l => (string)l["kategorie"] != "kmbuch").ToList();
                    var item = new JsonObject
                    {
                        ["isCheckedOut"] = true,
                        ["hasChangedFromNORTAFEN"] = false,
                        ["lastChanged"] = "0001-01-01T00:00:00",
                        ["rstatus_besch"] = (string)receipt["rstatus_besch"],
                        ["accounting"] = Fields(detail["kontierung"].AsObject(), fields["accounting"][travel ? "travel" : "spesen"], "rstatus", "belnr"),
                        ["expenseBills"] = new JsonArray(bills.Select(b => (JsonNode)Fields(b, Bill(fields, b))).ToArray())
                    };
                    if (travel)
                    {
                        item["travelSections"] = Lists(detail["verlauf"], fields["tripHistory"]);
                        item["driveTimes"] = Lists(detail["rzlz"], fields["tripTimes"]);
                        item["retrenchments"] = Lists(detail["kuerz"], fields["retrenchment"]);
                        item["kmBookEntries"] = new JsonArray(lines.Except(bills).Select(k => (JsonNode)Fields(k, fields["kmBook"])).ToArray());
                    }
                    var pictures = bills.Select(b => (JsonNode)new JsonArray(BoardRoutes.List(user, "documents")
                        .Where(d => d["doknr"]?.ToString() == b["doknr"]?.ToString() && (string)d["belnr"] == (string)receipt["belnr"])
                        .Select(d => (JsonNode)new JsonObject
                        {
                            ["value"] = (string)d["value"], ["Type"] = "StaffApp.UIElements.PictureInputElement", ["LabelText"] = (string)d["label"], ["Name"] = (string)d["name"]
                        }).ToArray()));

                    user["drafts"] ??= new JsonArray();
                    foreach (var old in BoardRoutes.List(user, "drafts").Where(d => (string)d["id"] == (string)receipt["belnr"]))
                    {
                        user["drafts"].AsArray().Remove(old);
                    }
                    user["drafts"].AsArray().Add(new JsonObject
                    {
                        ["type"] = travel ? "travel" : "expense", ["id"] = (string)receipt["belnr"], ["item"] = item, ["pictures"] = new JsonArray(pictures.ToArray())
                    });
                    receipt["locked"] = true;
                    return Wire.Json(Status("ok", $"Der Beleg {receipt["belnr"]} ist ausgecheckt."));
                }
            });
        }

        /// <summary>
        /// Unlocks the receipt; its draft, if the user still has one, goes with it.
        /// </summary>
        private static IResult Unlock(MiddlewareState state, HttpRequest request, JsonObject body)
        {
            return Wire.ForUser(state, request, body, user =>
            {
                lock (state)
                {
                    var receipt = Receipt(user, (string)body["billNr"]);
                    if (receipt == null)
                    {
                        return Wire.Refusal($"Der Beleg {body["billNr"]} ist nicht vorhanden.");
                    }
                    receipt["locked"] = false;
                    foreach (var draft in BoardRoutes.List(user, "drafts").Where(d => (string)d["id"] == (string)receipt["belnr"]))
                    {
                        user["drafts"].AsArray().Remove(draft);
                    }
                    return Wire.Json(Status("ok", $"Der Beleg {receipt["belnr"]} ist entsperrt."));
                }
            });
        }

        /// <summary>
        /// The field definitions of a bill: its category's fields and those of its expense type.
        /// </summary>
        private static JsonNode Bill(JsonNode fields, JsonObject line)
        {
            var category = fields["categories"].AsArray().FirstOrDefault(c => (string)c["kategorie"] == (string)line["kategorie"]);
            var own = (category?["eingabefelder"] as JsonArray ?? new JsonArray()).Concat(fields["subFields"]?[(string)line["spesa"] ?? ""] as JsonArray ?? new JsonArray());
            return new JsonObject { ["eingabefelder"] = new JsonArray(own.Select(Wire.Copy).ToArray()) };
        }

        private static JsonArray Lists(JsonNode lines, JsonNode form)
        {
            return new JsonArray((lines as JsonArray ?? new JsonArray()).Select(l => (JsonNode)Fields(l.AsObject(), form)).ToArray());
        }

        /// <summary>
        /// A field list ([Df]) as the app keeps it in a draft: one field per definition of the form
        /// with its label, then the named keys (all other keys of a line when none are named), each
        /// with its value and its "_besch" text as the shown value.
        /// </summary>
        private static JsonArray Fields(JsonObject values, JsonNode form, params string[] more)
        {
            // Pictures (longchar) are the draft's own list.
            var definitions = (form?["eingabefelder"] as JsonArray ?? new JsonArray()).Select(f => f.AsObject()).Where(f => (string)f["type"] != "longchar").ToList();
            var names = definitions.Select(f => (string)f["name"]).Distinct().ToList();
            var rest = more.Length > 0 ? more : values.Select(v => v.Key).Where(k => !k.EndsWith("_besch") && !Computed.Contains(k));
            var list = new JsonArray();
            foreach (var name in names.Concat(rest.Except(names)))
            {
                var definition = definitions.FirstOrDefault(f => (string)f["name"] == name);
                var field = new JsonObject { ["Name"] = name };
                if (values[name] != null)
                {
                    field["value"] = values[name].ToString();
                }
                if (values[name + "_besch"] != null)
                {
                    field["displayValue"] = values[name + "_besch"].ToString();
                }
                if (definition != null)
                {
                    field["LabelText"] = (string)definition["label"];
                    field["Required"] = (string)definition["pflicht"] == "yes";
                }
                list.Add(field);
            }
            return list;
        }
    }
}
