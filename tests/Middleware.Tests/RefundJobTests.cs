/*
 * Creates expense bills and travels from the dashboard's create button through 002's pages, saves
 * them as drafts on the middleware server, and forwards them into receipts, checking both screen
 * lines and the JSON in server.State. Each test gets its own temporary photo folder holding one
 * picture, which CrossMedia serves as the gallery's choice; Dispose clears that setting and
 * deletes the folder. Create opens the display page's create sheet. Times fills the first two date
 * and time pickers from "day time" strings, in the order begin day, begin time, end day, end time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Headless;
using Plugin.Media;
using StaffApp;
using StaffApp.UIElements;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// Jobs: a new expense bill and a new travel from the dashboard's "+", saved as drafts
    /// with their pictures and forwarded into receipts, through 002's pages against the middleware
    /// stand-in.
    /// </summary>
    public sealed class RefundJobTests : StaffAppTests, IDisposable
    {
        // A cash register's receipt code: 24,00 at 20 %, 11,00 at 10 %, 4,44 at 0 % and 7,77 at 19 %.
        private const string ReceiptCode = "_R1-AT1_DEMO-CASH-BOX817_83469_2026-12-14T10:22:47_24,00_11,00_0,00_4,44_7,77_zFSbBw==_6ea5ab5e_q1dQ6wXa";

        /// <summary>
        /// This is a fresh folder per test instance; xUnit creates one instance per test, so tests
        /// never share the picture.
        /// </summary>
        private readonly string photos = Directory.CreateTempSubdirectory("refund-tests-").FullName;
        /// <summary>
        /// These bytes are written as the gallery's only picture; drafts and documents are compared
        /// against their base64.
        /// </summary>
        private readonly byte[] photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        public RefundJobTests()
        {
            File.WriteAllBytes(Path.Combine(photos, "beleg.png"), photo);
            // CrossMedia.PhotoFolder is static, so Dispose has to reset it for the next test.
            CrossMedia.PhotoFolder = photos;
        }

        public void Dispose()
        {
            CrossMedia.PhotoFolder = null;
            Directory.Delete(photos, true);
        }

        [Fact]
        public void A_new_expense_bill_with_photo_and_receipt_code_is_a_draft_that_reopens_and_is_forwarded_into_a_receipt()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("CreateButton");
            app.Answer("Spesenbeleg");
            On(app, "type {0} Hotel Astoria", "entry", "\"Beschreibung\"");
            app.Tap("Foto/Datei auswählen");
            app.Answer("Aus Gallerie auswählen");
            app.Tap("QR Code scannen");
            // The scanned code is given as the answer to the scanner prompt, and its amounts fill
            // the bill's VAT lines.
            app.Answer(ReceiptCode);
            On(app, "pick {0} US-Dollar", "picker", "\"Währung\"");
            // Picking the US dollar shows the rate 1,0825 that the euro total is derived with.
            Assert.NotNull(app.FindText("1,0825"));
            app.Tap("Accounting");
            On(app, "type {0} Kundenbesuch Wien", "entry", "\"Zweck\"");
            On(app, "pick {0} P-100 Messe München", "picker", "\"Projekt\"");
            app.Tap("Speichern");

            // The line total is the asserted amounts 24,00 + 11,00 + 7,77 = 42,77 USD divided by
            // 1,0825, which gives 39,51 EUR.
            Assert.Contains("Belegspesen | EUR 39,51 | Hotel Astoria", app.Render());
            var draft = server.State.User(Anna)["drafts"].AsArray().Single();
            // The draft holds the picture as a data URI of the gallery bytes, as the first picture
            // of its first group.
            Assert.Equal("data:image/jpg;base64," + Convert.ToBase64String(photo), (string)draft["pictures"][0][0]["value"]);
            app.Back();
            app.Tap(Line(app, "item", "Kundenbesuch Wien"));
            On(app, "tap {0}", "toolbar", "(send_white.png)");
            app.Answer("OK");

            // The forwarded draft becomes receipt 1001, and its picture becomes the document with
            // that belnr and the identical value.
            Assert.Contains("(toast) Der folgende Spesenbeleg wurde an NORTAFEN weitergeleitet: 1001", app.Render());
            Assert.Empty(server.State.User(Anna)["drafts"].AsArray());
            var receipt = server.State.User(Anna)["receipts"].AsArray().Single(b => (string)b["belnr"] == "1001");
            var line = receipt["detail"]["spesen"][0];
            Assert.Equal("1001 Spesen G 39,51 Kundenbesuch Wien P-100 / beleg 24,00 11,00 7,77 USD 4",
                $"{receipt["belnr"]} {receipt["typ"]} {receipt["rstatus"]} {receipt["auszahl"]} {receipt["zweck"]} {receipt["projekt"]} / {line["kategorie"]} {line["wert1"]} {line["wert2"]} {line["wert4"]} {line["waehrung"]} {line["doknr"]}");
            Assert.Equal((string)draft["pictures"][0][0]["value"], (string)server.State.User(Anna)["documents"].AsArray().Single(d => (string)d["belnr"] == "1001")["value"]);
        }

        [Fact]
        public void A_meal_bill_opened_again_and_saved_keeps_its_expense_type()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("CreateButton");
            app.Answer("Spesenbeleg");
            // The expense type is picked after the category. Reopening and saving must keep it, so
            // the line still reads with its type and the same 14,00.
            On(app, "pick {0} Verpflegung", "picker", "\"Category\"");
            On(app, "pick {0} Verpflegung über 8 Std.", "picker", "\"Spesenart\"");
            app.Tap("Speichern");
            app.Back();
            app.Tap(Line(app, "item", "Spesenbeleg | EUR 14,00"));
            app.Tap(Line(app, "item", "VMA8"));
            app.Tap("Speichern");

            Assert.Equal("VMA8 | EUR 14,00", Line(app, "item", ""));
        }

        /// <summary>
        /// An empty purpose fails on the accounting page with a dialog titled for missing fields,
        /// while an empty description leads back to the bill page with no dialog title. Either way
        /// the field is marked, the draft stays, and receipt 1001 is not created.
        /// </summary>
        [Theory]
        [InlineData("\"Zweck\"", typeof(AccountingInputPage), "Pflichtfelder wurden nicht ausgefüllt!")]
        [InlineData("\"Beschreibung\"", typeof(ExpenseBillInputPage), null)]
        public void A_draft_with_a_required_field_left_empty_is_not_forwarded(string emptyField, Type opened, string message)
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("CreateButton");
            app.Answer("Spesenbeleg");
            // Exactly one field is skipped: the one named by emptyField.
            if (emptyField != "\"Beschreibung\"")
            {
                On(app, "type {0} Hotel Astoria", "entry", "\"Beschreibung\"");
            }
            app.Tap("Accounting");
            if (emptyField != "\"Zweck\"")
            {
                On(app, "type {0} Kundenbesuch Wien", "entry", "\"Zweck\"");
            }
            app.Tap("Speichern");
            On(app, "tap {0}", "toolbar", "(send_white.png)");
            app.Answer("OK");

            // The forward attempt brings the user to the page that holds the empty field.
            Assert.True(app.WaitUntil(() => opened.IsInstanceOfType(app.CurrentPage)));
            Assert.Equal(message, app.Dialog?.Title);
            Assert.NotNull(app.FindText("Pflichtfeld nicht ausgefüllt"));
            Assert.Single(server.State.User(Anna)["drafts"].AsArray());
            Assert.DoesNotContain(server.State.User(Anna)["receipts"].AsArray(), b => (string)b["belnr"] == "1001");
        }

        [Fact]
        public void A_new_travel_with_drive_time_bill_km_book_and_retrenchment_is_a_draft_that_is_forwarded_into_a_receipt()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("CreateButton");
            app.Answer("Reise");
            Times(app, "2027-03-01 08:00", "2027-03-02 18:00");
            On(app, "pick {0} Österreich", "picker", "\"Land\"");
            On(app, "type {0} Wien", "entry", "\"Ort\"");
            // Typing the place offers a postcode suggestion, which is tapped to take it.
            app.Tap("1010 Wien");
            app.Tap("Kontierung");
            On(app, "type {0} Kundenschulung Wien", "entry", "\"Reisezweck\"");
            app.Tap("Speichern");

            Create(app, "Lenk- / Reisezeiten");
            Times(app, "2027-03-01 08:00", "2027-03-01 10:15");
            app.Tap("Speichern");
            Create(app, "Spesenbeleg");
            On(app, "pick {0} Maut und Vignette", "picker", "\"Category\"");
            // 9,60 at 20 % is the travel's only amount, so the receipt's payout is 9,60 too.
            On(app, "type {0} 9,60", "entry", "\"Betrag 20 %\"");
            app.Tap("Foto/Datei auswählen");
            app.Answer("Aus Gallerie auswählen");
            app.Tap("Speichern");
            Create(app, "Kilometerbuch");
            On(app, "type {0} M-AB", "entry", "\"Kennzeichen\"");
            app.Tap("M-AB 1234");
            // Choosing the plate fills the old mileage from the server; waiting for it keeps the
            // new value from being typed before it arrives.
            Assert.True(app.WaitUntil(() => app.FindText("\"Kilometerstand alt\" 45210") != null));
            On(app, "type {0} 2027-03-01", "date");
            On(app, "type {0} 08:15", "time");
            // nth: 1 is the second time picker, the end time.
            On(app, "type {0} 09:45", "time", nth: 1);
            On(app, "type {0} 45650", "entry", "\"Kilometerstand neu\"");
            app.Tap("Speichern");
            Create(app, "Kürzung");
            // Breakfast is ticked by default: only lunch is tapped here, yet the receipt reports
            // yes yes no.
            app.Tap("Mittagessen");
            app.Tap("Speichern");
            app.Back();
            app.Tap(Line(app, "item", "Reise | Wien"));
            On(app, "tap {0}", "toolbar", "(send_white.png)");
            app.Answer("OK");

            Assert.Contains("(toast) Die folgende Reise wurde an NORTAFEN weitergeleitet: 1001", app.Render());
            Assert.Empty(server.State.User(Anna)["drafts"].AsArray());
            var receipt = server.State.User(Anna)["receipts"].AsArray().Single(b => (string)b["belnr"] == "1001");
            var detail = receipt["detail"];
            // The expected text reads the type, section times, country, destination and payout. It
            // then reads the drive time's kind, the toll line with its document number and date,
            // the mileage line's readings, and the three meal flags.
            Assert.Equal("Reise 01.03.2027 08:00 02.03.2027 18:00 AT Wien 9,60 / RZ / maut 9,60 4 01.03.2027, kmbuch 45210 45650 / yes yes no",
                $"{receipt["typ"]} {receipt["vondat"]} {receipt["zvon"]} {receipt["bisdat"]} {receipt["zbis"]} {receipt["land"]} {receipt["ziel"]} {receipt["auszahl"]} / "
                + $"{detail["rzlz"].AsArray().Single()["art"]} / {detail["spesen"][0]["kategorie"]} {detail["spesen"][0]["wert1"]} {detail["spesen"][0]["doknr"]} {detail["spesen"][0]["datum"]}, "
                + $"{detail["spesen"][1]["kategorie"]} {detail["spesen"][1]["kmalt"]} {detail["spesen"][1]["kmneu"]} / "
                + $"{detail["kuerz"][0]["kuerzfs"]} {detail["kuerz"][0]["kuerzmi"]} {detail["kuerz"][0]["kuerzab"]}");
        }

        [Theory]
        [InlineData(false, "yes yes no")]
        [InlineData(true, "no yes no")]
        public void A_saved_retrenchment_opened_again_and_saved_keeps_its_meals(bool untickBreakfast, string meals)
        {
            // The first session is disposed at the end of its using block, before the second one
            // starts.
            using (var first = Start())
            {
                LogIn(first, Anna, AnnaPassword);
                first.Tap("CreateButton");
                first.Answer("Reise");
                Times(first, "2027-03-01 08:00", "2027-03-02 18:00");
                On(first, "type {0} Wien", "entry", "\"Ziel\"");
                first.Tap("Kontierung");
                On(first, "type {0} Kundenschulung Wien", "entry", "\"Reisezweck\"");
                first.Tap("Speichern");
                Create(first, "Kürzung");
                // Tapping Frühstück unticks the default breakfast, which gives no yes no instead
                // of yes yes no.
                if (untickBreakfast)
                {
                    first.Tap("Frühstück");
                }
                first.Tap("Mittagessen");
                first.Tap("Speichern");
            }
            // The field reply is cached per session: in a new one the saved retrenchment opens before it.
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap(Line(app, "item", "Reise | Wien"));
            app.Tap("Kürzungen");
            app.Tap(Line(app, "item", "01.03.2027"));
            app.Tap("Speichern");
            app.Back();
            On(app, "tap {0}", "toolbar", "(send_white.png)");
            app.Answer("OK");

            var kuerz = server.State.User(Anna)["receipts"].AsArray().Single(b => (string)b["belnr"] == "1001")["detail"]["kuerz"][0];
            Assert.Equal(meals, $"{kuerz["kuerzfs"]} {kuerz["kuerzmi"]} {kuerz["kuerzab"]}");
        }

        [Fact]
        public void A_drive_time_enclosing_another_is_refused_as_an_overlap()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("CreateButton");
            app.Answer("Reise");
            Times(app, "2027-03-01 08:00", "2027-03-02 18:00");
            On(app, "type {0} Wien", "entry", "\"Ziel\"");
            app.Tap("Speichern");
            Create(app, "Lenk- / Reisezeiten");
            Times(app, "2027-03-01 09:00", "2027-03-01 10:00");
            app.Tap("Speichern");
            Create(app, "Lenk- / Reisezeiten");
            // The second drive time starts before and ends after the first, so neither of its
            // endpoints falls inside the first span; the refusal shows that enclosure counts as an
            // overlap.
            Times(app, "2027-03-01 08:30", "2027-03-01 10:30");
            app.Tap("Speichern");

            Assert.Equal("Es gibt Überschneidungen von Lenk- / Reisezeitspannen. Bitte passen Sie die Eingaben an.", app.Dialog?.Message);
        }

        [Theory]
        [InlineData("show", "Reiseabschnitt, Kontierung", "Reiseabschnitt, Lenk- / Reisezeiten, Spesenbeleg, Kilometerbuch, Kürzung, Abbrechen")]
        [InlineData("hidden", "Reiseabschnitt", "Reiseabschnitt, Abbrechen")]
        public void The_travel_settings_show_or_hide_the_accounting_tab_and_what_a_travel_can_get(string setting, string tabs, string entries)
        {
            // Every travel element setting is overwritten before Start, so the app reads show or
            // hidden for all of them at login.
            var elements = server.State.User(Anna)["travelElements"].AsObject();
            foreach (var name in elements.Select(e => e.Key).ToList())
            {
                elements[name] = setting;
            }
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            app.Tap("CreateButton");
            app.Answer("Reise");

            // The tab titles come from the TabbedPage parent of the current page, read on the UI
            // thread.
            Assert.Equal(tabs, string.Join(", ", app.OnUi(() => ((Xamarin.Forms.TabbedPage)app.CurrentPage.Parent).Children.Select(p => p.Title))));
            Times(app, "2027-03-01 08:00", "2027-03-02 18:00");
            On(app, "type {0} Wien", "entry", "\"Ziel\"");
            app.Tap("Speichern");
            app.Tap("ERSTELLEN");
            // The create sheet's buttons list what the saved travel can get; "hidden" leaves only
            // the section and cancel.
            Assert.Equal(entries, string.Join(", ", app.WaitForDialog().Buttons));
        }

        /// <summary>
        /// Opens the display page's create sheet and chooses an entry.
        /// </summary>
        private static void Create(AppSession app, string entry)
        {
            // Taps ERSTELLEN and answers the action sheet with the entry, as in Create(app,
            // "Kürzung").
            app.Tap("ERSTELLEN");
            app.Answer(entry);
        }

        /// <summary>
        /// Sets the first two date and time pickers of the page (a section's or drive time's begin
        /// and end).
        /// </summary>
        private static void Times(AppSession app, string from, string until)
        {
            // Each argument is split at its space into day and time, so "… 08:00" gives the time
            // "08:00"; a string without a space throws on index 1.
            var (fromDay, fromTime, untilDay, untilTime) = (from.Split(' ')[0], from.Split(' ')[1], until.Split(' ')[0], until.Split(' ')[1]);
            On(app, "type {0} " + fromDay, "date");
            On(app, "type {0} " + fromTime, "time");
            // nth: 1 picks the second picker of each kind, which holds the end.
            On(app, "type {0} " + untilDay, "date", nth: 1);
            On(app, "type {0} " + untilTime, "time", nth: 1);
        }
    }
}
