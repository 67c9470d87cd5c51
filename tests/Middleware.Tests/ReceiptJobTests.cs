/*
 * Follows receipts through 002's pages against the middleware server: listing and read-only
 * display, checkout from the dashboard followed by edit, forward, unlock or delete, and the
 * dashboard's cleanup of drafts and locks at login. Each test reads or alters the logged-in user's
 * JSON in server.State, sometimes before Start so the app meets that state at login, and compares
 * it with what the screen shows. Receipt, Document and Items fetch a receipt by belnr, a document
 * by doknr, and the rendered list texts read on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Headless;
using Xamarin.Forms;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// Jobs: the back office's receipts listed and shown read-only from the menu, and an
    /// open receipt checked out from the dashboard, edited and forwarded as its update, through 002's
    /// pages against the middleware stand-in.
    /// </summary>
    public sealed class ReceiptJobTests : StaffAppTests
    {
        /// <summary>
        /// This is the open receipt as the dashboard lists it; the menu's list puts the status
        /// before the date instead.
        /// </summary>
        private const string Augsburg = "Kundentermin Augsburg | EUR 32,50 | 12.11.2025 | Offen";

        [Fact]
        public void The_receipts_are_listed_and_a_travel_is_shown_read_only_with_its_parts_and_a_line_document()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Meine Reisen/Spesenbelege");

            // The menu lists the four receipts in descending date order, each with its status.
            Assert.Equal(new[]
            {
                "Kundenschulung Wien | EUR 96,00 | Offen | 17.11.2025", "Kundentermin Augsburg | EUR 32,50 | Offen | 12.11.2025",
                "Montage Zürich | EUR 31,87 | In Genehmigung | 06.10.2025", "Schulung Nürnberg | EUR 12,00 | Abgerechnet | 03.09.2025"
            }, Items(app));
            app.Tap("Montage Zürich | EUR 31,87 | In Genehmigung | 06.10.2025");
            Assert.Equal(new[]
            {
                "Reiseabschnitte", "Kürzungen", "Maut und Vignette | EUR 31,87", "Kilometerbuch | 340 km | 06.10.2025",
                "Reisezeit | 06.10.2025 07:30 - 06.10.2025 12:45"
            }, Items(app));
            // The retrenchment list opens from the Kürzungen part, and its detail shows the
            // retrenchment's date.
            app.Tap("Kürzungen");
            app.Tap("07.10.2025 | Frühstück");
            Assert.NotNull(app.FindText("07.10.2025"));
            app.Back();
            app.Back();
            app.Tap("Maut und Vignette | EUR 31,87");

            Assert.NotNull(app.FindText("Schweizer Franken"));
            Assert.NotNull(app.FindText("0,9412"));
            // The image is read on the UI thread: the screen is rendered, its one picture item's
            // StreamImageSource is opened and copied, and the bytes are base64-encoded. Blocking
            // on Result keeps this synchronous inside OnUi.
            var shown = app.OnUi(() =>
            {
                app.Screen.Render();
                using var picture = ((StreamImageSource)((Image)app.Screen.Items.Single(i => i.Kind == "picture").Element).Source).Stream(default).Result;
                using var bytes = new MemoryStream();
                picture.CopyTo(bytes);
                return Convert.ToBase64String(bytes.ToArray());
            });
            // Document 2's value is a data URI, so its base64 tail must equal the shown bytes
            // unchanged.
            Assert.EndsWith("base64," + shown, (string)Document(2)["value"]);

            // A line without a document shows its fields and no picture.
            app.Back();
            app.Back();
            app.Tap("Schulung Nürnberg | EUR 12,00 | Abgerechnet | 03.09.2025");
            app.Tap("Belegspesen | EUR 12,00 | Parkhaus Messe");
            Assert.NotNull(app.FindText("Parkhaus Messe"));
            // This line of the settled receipt has no document, so no picture item may render.
            Assert.DoesNotContain("picture:", app.Render());
        }

        [Fact]
        public void A_receipt_whose_accounting_lacks_a_shown_field_still_shows_its_accounting()
        {
            // Before the app starts, the accounting of receipt 919 loses its project field.
            // Opening the edit must then neither raise a dialog nor leave the receipt's page.
            Receipt("919")["detail"]["kontierung"].AsObject().Remove("projekt");
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Meine Reisen/Spesenbelege");
            app.Tap("Montage Zürich | EUR 31,87 | In Genehmigung | 06.10.2025");
            On(app, "tap {0}", "toolbar", "(edit_white.png)");

            Assert.Null(app.Dialog?.Message);
            Assert.NotNull(app.FindText("Montage Zürich"));
        }

        [Fact]
        public void An_open_receipt_is_checked_out_from_the_dashboard_edited_and_forwarded_as_its_update()
        {
            // Document 1's value is taken before the app runs, so that after forwarding it can
            // show the line's picture was carried over unchanged.
            var picture = (string)Document(1)["value"];
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap(Augsburg);
            // Opening the receipt from the dashboard checks it out, which the server shows as
            // locked.
            Assert.True((bool)Receipt("917")["locked"]);
            app.Tap("Belegspesen | EUR 18,50 | Taxi Hauptbahnhof");
            On(app, "type {0} 21,00", "entry", "\"Betrag 19 %\"");
            app.Tap("Speichern");
            app.Back();

            // The changed draft stays checked out; opening it again asks whether it is still locked.
            Assert.True((bool)Receipt("917")["locked"]);
            // The list total follows the edited line: 32,50 + (21,00 − 18,50) = 35,00.
            app.Tap("Kundentermin Augsburg | EUR 35,00 | 12.11.2025 | Offen");
            On(app, "tap {0}", "toolbar", "(send_white.png)");
            app.Answer("OK");

            Assert.Contains("(toast) Der folgende Spesenbeleg wurde an NORTAFEN weitergeleitet: 917", app.Render());
            // Forwarding clears the draft and updates the receipt in place, so the count stays at
            // four.
            Assert.Empty(server.State.User(Anna)["drafts"].AsArray());
            Assert.Equal(4, server.State.User(Anna)["receipts"].AsArray().Count);
            var receipt = Receipt("917");
            var line = receipt["detail"]["spesen"][0];
            // The expected text is status G, unlocked, the new total, and the line's changed 19 %
            // amount.
            Assert.Equal("G false 35,00 / Taxi Hauptbahnhof 21,00", $"{receipt["rstatus"]} {receipt["locked"]} {receipt["auszahl"]} / {line["besch"]} {line["wert4"]}");
            Assert.Equal(picture, (string)Document((int)line["doknr"])["value"]);
        }

        [Fact]
        public void A_checked_out_draft_opened_after_the_server_dropped_the_session_logs_the_app_out()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap(Augsburg);
            app.Tap("Belegspesen | EUR 18,50 | Taxi Hauptbahnhof");
            On(app, "type {0} 21,00", "entry", "\"Betrag 19 %\"");
            app.Tap("Speichern");
            app.Back();
            // The session is read on the UI thread and closed on the server after the draft was
            // saved, so the next open meets an invalid session.
            server.State.CloseSession(app.OnUi(() => SessionHandling.Instance.LoggedOnUser.UserSession));

            app.Tap("Kundentermin Augsburg | EUR 35,00 | 12.11.2025 | Offen");

            Assert.True(app.WaitUntil(() => app.CurrentPage is LoginMethodPage));
            // Several dialogs may be open, so it is only required that one of them carries the
            // invalid-session title.
            Assert.Contains(app.OnUi(() => app.Platform.OpenDialogs.Select(d => d.Title).ToList()), t => t == "Session ungültig");
        }

        /// <summary>
        /// Leaving the checked-out receipt unchanged drops its draft and unlocks it; deleting it
        /// drops the draft, the receipt and its documents.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void A_checked_out_receipt_left_unchanged_is_unlocked_and_one_deleted_is_gone_from_the_back_office(bool delete)
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap(Augsburg);
            if (delete)
            {
                On(app, "tap {0}", "toolbar", "(delete_white.png)");
                app.Answer("OK");
            }
            else
            {
                app.Back();
            }

            Assert.Empty(server.State.User(Anna)["drafts"].AsArray());
            Assert.Equal(!delete, Items(app).Contains(Augsburg));
            // Receipt returns null once the receipt is gone, so the null-conditional chain yields
            // null in the delete case and "false" otherwise.
            Assert.Equal(delete ? null : "false", Receipt("917")?["locked"]?.ToString());
            Assert.Equal(!delete, server.State.User(Anna)["documents"].AsArray().Any(d => (string)d["belnr"] == "917"));
        }

        /// <summary>
        /// The dashboard's rules: a receipt unlocked in NORTAFEN whose draft is left loses the draft
        /// with a toast; a locked receipt with no draft is unlocked. Either way it is open again.
        /// </summary>
        [Theory]
        [InlineData("917", Augsburg, "(toast) Der Spesenbeleg 917 wurde in NORTAFEN wieder entsperrt")]
        [InlineData("920", "Kundenschulung Wien | EUR 96,00 | 2025-11-17 | Offen", null)]
        public void The_dashboard_drops_the_draft_of_an_unlocked_receipt_and_unlocks_a_locked_one_without_draft(string belnr, string entry, string toast)
        {
            // In the draft case, a checked-out draft is added to the user's data; otherwise the
            // receipt is locked with no draft. Both happen before Start, so the dashboard meets
            // them at login.
            if (toast != null)
            {
                server.State.User(Anna)["drafts"].AsArray().Add(new JsonObject
                {
                    ["type"] = "expense", ["id"] = belnr, ["item"] = new JsonObject { ["isCheckedOut"] = true, ["lastChanged"] = "2025-11-20T10:00:00" }
                });
            }
            else
            {
                Receipt(belnr)["locked"] = true;
            }
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);

            var screen = app.Render();
            // Only the first toast line is compared; with no toast, FirstOrDefault gives null,
            // which matches the second row.
            Assert.Equal(toast, screen.Split('\n').FirstOrDefault(l => l.StartsWith("(toast)")));
            Assert.Contains(entry, Items(app));
            Assert.Empty(server.State.User(Anna)["drafts"].AsArray());
            Assert.False((bool)Receipt(belnr)["locked"]);
        }

        /// <summary>
        /// SingleOrDefault gives null when no receipt has that belnr and throws when several do.
        /// </summary>
        private JsonNode Receipt(string belnr) => server.State.User(Anna)["receipts"].AsArray().SingleOrDefault(b => (string)b["belnr"] == belnr);

        /// <summary>
        /// Single requires exactly one document with the number.
        /// </summary>
        private JsonNode Document(int doknr) => server.State.User(Anna)["documents"].AsArray().Single(d => (int)d["doknr"] == doknr);

        /// <summary>
        /// Renders the screen on the UI thread and keeps the texts of items of kind "item", in
        /// screen order.
        /// </summary>
        private static System.Collections.Generic.List<string> Items(AppSession app) => app.OnUi(() =>
        {
            app.Screen.Render();
            return app.Screen.Items.Where(i => i.Kind == "item").Select(i => i.Text).ToList();
        });
    }
}
