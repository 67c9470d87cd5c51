/*
 * Drives the app's registration of a planning through its own pages, in a headless session,
 * against a gateway that the CoreTests base starts fresh for each test, and then checks the bodies
 * the gateway received. StartAs launches the app with a simulated position and an optional data
 * folder and logs in. On finds an item by its text on the current screen and sends a Host command
 * with that item's number. Sent reads back the last upload of a kind. Some tests change the
 * gateway's seeded plannings before the app starts, or stop and restart the gateway in mid-test.
 * This works because the base builds a new gateway for each test and the assembly runs its tests
 * one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Headless;
using Plugin.Media;
using SkiaSharp;
using StaffApp.Gateway;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// 004's registration of a planning: start and stop with their location check and questions, pause and
    /// resume, the ExecutionUpload job's uploads, and the background jobs offline and back, through its own
    /// pages against the gateway stand-in.
    /// </summary>
    public sealed class ExecutionJobTests : CoreTests
    {
        /// <summary>
        /// The planning GUIDs in the gateway seed; the tests compare them with the PlanningGuid(s)
        /// fields of uploads and with the lines of the synchronisation page.
        /// </summary>
        private const string Shop = "a1b2c3d4-7777-4273-9007-000000000101";
        private const string BuildingB = "a1b2c3d4-7777-4273-9007-000000000102";
        /// <summary>
        /// The answer to the tag prompt that the Building B planning accepts; in the location
        /// theory a different tag is refused as not belonging to the site.
        /// </summary>
        private const string Tag = "04:A2:3B:4C:5D:6E:80";

        [Fact]
        public void Start_and_stop_with_the_gps_check_answer_the_questions_by_type_and_pause_and_resume_between()
        {
            // This position passes the distance check for Shop, while the theory's 51.10,3.72 is
            // refused as too far.
            using var app = StartAs("jan", "jan-2024", "51.05,3.72");
            app.Tap("Shop |  -  | Gent");
            On(app, "tap", "Starten");
            app.Answer("Ja");
            // A required question left empty is refused with the app's message.
            app.Tap("(fab_done.png)");
            // WaitForDialog blocks until the refusal is shown; OK then dismisses it so the
            // question can be answered.
            Assert.Equal("Beantwoord alle verplichte vragen", app.WaitForDialog().Message);
            app.Answer("OK");
            app.Tap("Ja");
            app.Tap("(fab_done.png)");

            // The pause and resume come between the start and the stop, so their uploads must
            // appear in that order in the assertion below.
            app.Tap("Pauze");
            app.Tap("Hervatten");
            app.Tap("Stop");
            app.Answer("Ja");
            // Items are matched by their rendered text, quotes included, so a pair of empty quotes
            // picks the first editor that still shows an empty value.
            On(app, "type", "\"\"", "editor", "Floor was wet");
            app.Tap("(fab_next_o.png)");
            // Together with the editor text, this gives the first two feedbackItems of
            // EndPlanning, in page order.
            app.Tap("dirty");
            app.Tap("(fab_next_o.png)");
            app.Tap("Product toevoegen");
            // Picking the label narrows the product list so that both products below can be tapped
            // by name.
            On(app, "pick", "\"Kies labels\"", "picker", "Material");
            app.Tap("Microfibre cloth");
            app.Tap("Floor cleaner");
            // Per the summary below, the 3 lands on Floor cleaner, while Microfibre cloth keeps an
            // amount of 1.
            app.Type("Amount", "3");
            // An emptied price is no number: the line keeps its price.
            On(app, "type", "\"Prijs\"", "entry", "");
            // Both price fields are emptied, and the summary still shows €4.5 and €2.2 at 21.0%.
            On(app, "type", "\"Prijs incl. btw\"", "entry", "");
            app.Tap("Wijzigen");
            app.Tap("(fab_next_o.png)");
            // Each line reads: name, unit, x amount, price, VAT rate.
            Assert.NotNull(app.FindText("Products used | Floor cleaner l x 3 - €4.5 (21.0%)\nMicrofibre cloth pc x 1 - €2.2 (21.0%)"));
            app.Tap("Tekenen");
            On(app, "type", "\"Naam klant\"", "entry", "An Janssens");
            // The second entry, also matched by its empty quotes, is filled after the customer's
            // name.
            On(app, "type", "\"\"", "entry", "A. Janssens");
            app.Tap("(fab_done.png)");

            Assert.NotNull(app.FindText("Geregistreerde tijd"));
            // DayRegistration uploads are filtered out so that only the planning's own uploads are
            // compared, in order: the signature is uploaded before EndPlanning, and the
            // synchronisation confirmation comes last.
            Assert.Equal(new[] { "StartPlanning", "PausePlanning", "ResumePlanning", "UploadSignature", "EndPlanning", "ConfirmPlanningSynchronized" },
                Server.Received.Select(r => (string)r["Kind"]).Where(k => k != "DayRegistration"));
            var end = Sent("EndPlanning");
            Assert.Equal(new[] { "Floor was wet", "dirty" }, end["feedbackItems"].AsArray().Select(f => f.Text("Value")).Take(2));
            Assert.Equal(new[] { "Floor cleaner 3.0 d2e3f4a5-dddd-48d9-f00d-000000000001", "Microfibre cloth 1.0 d2e3f4a5-dddd-48d9-f00d-000000000003" },
                end["invoiceLines"].AsArray().Select(l => $"{l.Text("Description")} {l.Text("Amount")} {l.Text("ProductGuid")}"));
            // The signature's Value ends with ';' and the name typed in "Naam klant", not the text
            // of the second entry.
            Assert.EndsWith(";An Janssens", Sent("UploadSignature").Text("Value"));
        }

        [Fact]
        public void ExecutionUpload_sends_the_registration_with_its_answers_and_resized_photo_and_the_next_download_shows_it_finished()
        {
            // A folder unique to this run. It is set as CrossMedia's photo source and deleted in
            // the finally block.
            var photos = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "core-photos-" + Guid.NewGuid().ToString("N"))).FullName;
            // A 1600x1200 image; the upload is expected to be scaled to 1000x750, i.e. 1600/1.6 by
            // 1200/1.6, which keeps the 4:3 shape.
            using (var bitmap = new SKBitmap(1600, 1200))
            using (var file = File.Create(Path.Combine(photos, "result.png")))
            {
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            // PhotoFolder is static, so it is reset in the finally block so that later tests do
            // not take photos from a deleted folder.
            CrossMedia.PhotoFolder = photos;
            try
            {
                using (var app = StartAs("jan", "jan-2024", "51.05,3.72"))
                {
                    app.Tap("Building B |  -  | Mariakerke");
                    On(app, "tap", "Starten");
                    app.Answer(Tag);
                    app.Tap("(fab_done.png)");
                    app.Answer("Ja");
                    // This start answer is checked at the end as the first feedback item of
                    // StartPlanning.
                    On(app, "type", "\"Contact on site\"", "entry", "Piet Smet");
                    app.Tap("(fab_done.png)");

                    app.Tap("Stop");
                    app.Answer("Ja");
                    app.Tap("Neem of kies een foto");
                    // Both the gallery pick and the camera pick read from PhotoFolder, which gives
                    // the two UploadFeedbackPhoto uploads counted below.
                    app.Answer("Uit de galerij");
                    app.Tap("Neem of kies een foto");
                    app.Answer("Neem een foto");
                    app.Tap("(fab_next_o.png)");
                    app.Tap("inside");
                    // Both choices of one question are sent as the single value "inside;frames".
                    app.Tap("frames");
                    app.Tap("(fab_next_o.png)");
                    app.Tap("Registratie toevoegen");
                    app.Tap("Voertuig");
                    app.Tap("Van 1-ABC-123");
                    // The first resource's end, then its start: the row's total follows each, as after a phone's dialog.
                    var row = app.OnUi(() => { app.Screen.Render(); return app.Screen.Items.First(i => i.Text.StartsWith("Jan Peeters")).Number; });
                    // Offset 2 is the row's end time and offset 1 its start time; 14:30 minus
                    // 06:00 gives the 08:30 total that the render must show.
                    Assert.Null(app.Command($"type {row + 2} 14:30"));
                    Assert.Null(app.Command($"type {row + 1} 06:00"));
                    Assert.Contains("Jan Peeters | Gewerkt |  -  | Pauze | Totaal | 08:30", app.Render());
                    app.Tap("(fab_next_o.png)");
                    app.Tap("Product toevoegen");
                    // The product is tapped by its shown name, while the invoice line is expected
                    // to be sent as "Ramen wassen".
                    app.Tap("Window cleaning");
                    app.Tap("Contant betaald");
                    app.Tap("(fab_done.png)");
                    // The stop's tag is not scanned: the planning runs on with the answers, which
                    // its pause uploads and its resume and stop do not send again.
                    app.Answer("Cancel");
                    // Back leaves the page where the tag prompt was cancelled, so that the
                    // planning's buttons are reachable again.
                    app.Back();
                    app.Tap("Pauze");
                    app.Tap("Hervatten");
                    app.Tap("Stop");
                    // Nee leads straight to the tag prompt, because the answers were already
                    // stored on the first stop.
                    app.Answer("Nee");
                    app.Answer(Tag);
                    app.Tap("(fab_done.png)");
                    Assert.NotNull(app.FindText("Geregistreerde tijd"));
                }

                // Both photos are uploaded; Sent then takes the last one for the size check.
                Assert.Equal(2, Server.Received.Count(r => (string)r["Kind"] == "UploadFeedbackPhoto"));
                Assert.Equal("Piet Smet", Sent("StartPlanning")["feedbackItems"][0].Text("Value"));
                using (var photo = SKBitmap.Decode(Convert.FromBase64String(Sent("UploadFeedbackPhoto").Text("Value"))))
                {
                    Assert.Equal((1000, 750), (photo.Width, photo.Height));
                }
                var end = Sent("EndPlanning");
                Assert.Contains(end["feedbackItems"].AsArray(), f => f.Text("Value") == "inside;frames");
                Assert.Contains(end["resources"].AsArray(), r => r.Text("Name") == "Van 1-ABC-123" && r.Text("IsAdded") == "true");
                // The first resource's start time comes back from JSON as a date; it is compared
                // as local time of day against the 06:00 typed above.
                Assert.Equal(new TimeSpan(6, 0, 0), end["resources"][0].Date("WorkStartTime")?.ToLocalTime().TimeOfDay);
                Assert.Equal("Ramen wassen", end["invoiceLines"][0].Text("Description"));
                // The end time sent must equal what the gateway now holds for the planning, which
                // shows that the gateway applied the EndPlanning.
                Assert.Equal(Server.Planning(BuildingB).Text("WorkEndTime"), end.Text("WorkEndTime"));

                // Els works on the same planning: her phone's download shows it done.
                using (var app = StartAs("els", "els-2024", "51.05,3.72"))
                {
                    // A second user's download sees the planning as registered, so no start button
                    // is offered.
                    app.Tap("Building B |  -  | Mariakerke");
                    Assert.NotNull(app.FindText("Geregistreerde tijd"));
                    Assert.DoesNotContain("Starten", app.Render());
                }
            }
            finally
            {
                CrossMedia.PhotoFolder = null;
                Directory.Delete(photos, true);
            }
        }

        [Fact]
        public void A_resource_added_on_a_second_pass_through_the_stop_questions_is_uploaded_with_its_planning()
        {
            using var app = StartAs("jan", "jan-2024", "51.05,3.72");
            app.Tap("Building B |  -  | Mariakerke");
            On(app, "tap", "Starten");
            app.Answer(Tag);
            app.Tap("(fab_done.png)");
            // Nee skips the prompt that follows the start. The stop below then stores its answers,
            // but the tag prompt is cancelled.
            app.Answer("Nee");
            // The first pass through the stop questions stores the resources; the stop's tag is not scanned.
            app.Tap("Stop");
            app.Answer("Ja");
            app.Tap("(fab_next_o.png)");
            app.Tap("inside");
            app.Tap("(fab_next_o.png)");
            app.Tap("(fab_next_o.png)");
            app.Tap("(fab_done.png)");
            app.Answer("Cancel");
            app.Back();
            app.Tap("Stop");
            app.Answer("Ja");
            // The second pass skips the pages answered on the first pass and only adds a resource
            // before the tag is scanned.
            app.Tap("(fab_next_o.png)");
            app.Tap("(fab_next_o.png)");
            app.Tap("Registratie toevoegen");
            app.Tap("Voertuig");
            app.Tap("Van 1-ABC-123");
            app.Tap("(fab_next_o.png)");
            app.Tap("(fab_done.png)");
            app.Answer(Tag);
            app.Tap("(fab_done.png)");

            // The resource added on the second pass must reach EndPlanning with the Building B
            // planning's GUID.
            Assert.Contains(Sent("EndPlanning")["resources"].AsArray(), r => r.Text("Name") == "Van 1-ABC-123" && r.Text("PlanningGuid") == BuildingB);
        }

        [Fact]
        public void With_the_customers_prices_hidden_the_stop_skips_the_invoice_and_asks_the_first_question()
        {
            // Prices are hidden for companies, and the window cleaning's invoice comes first among its stop questions.
            var seed = Server.Planning(BuildingB).Root;
            seed["GlobalConfiguration"].AsArray().Add(new JsonObject { ["Controller"] = "ResourceAppSettings", ["Name"] = "HidePrices", ["Value"] = "Company" });
            // A SortIndex of -1 puts the invoice ahead of the other stop questions.
            seed["FeedbackItems"].AsArray().Single(f => f.Text("Label") == "Invoice")["SortIndex"] = -1;
            using var app = StartAs("jan", "jan-2024", "51.05,3.72");
            app.Tap("Building B |  -  | Mariakerke");
            On(app, "tap", "Starten");
            app.Answer(Tag);
            app.Tap("(fab_done.png)");
            app.Answer("Nee");
            app.Tap("Stop");
            app.Answer("Ja");

            // The first question shown is the photo, which shows that the invoice step was left
            // out.
            Assert.NotNull(app.FindText("Photo of the result"));
        }

        /// <summary>
        /// The location check before the start questions: GPS against the tolerance of 0.5 km, NFC with the
        /// site's tag, NFC falling back to GPS when the tag can't be reached, and none.
        /// </summary>
        [Theory]
        [InlineData("jan", "51.10,3.72", "Shop |  -  | Gent", null, "Je bent niet dicht genoeg bij de locatie")]
        [InlineData("jan", "51.05,3.72", "Building B |  -  | Mariakerke", "04:00:00:00:00:00:01", "Deze tag hoort niet bij deze locatie")]
        [InlineData("jan", "51.05,3.72", "Storage |  -  | Gent", "Cancel", "Beantwoord de vragen")]
        [InlineData("jan", "51.10,3.72", "Storage |  -  | Gent", "Cancel", "Je bent niet dicht genoeg bij de locatie")]
        [InlineData("els", null, "Main building |  -  | Sint-Amandsberg", null, "Beantwoord de vragen")]
        public void The_location_check_lets_the_start_questions_follow_or_refuses_the_start(string user, string location, string planning, string tag, string shown)
        {
            // A null location starts the app without a position; the last row relies on its
            // planning needing no check.
            using var app = StartAs(user, user + "-2024", location);
            app.Tap(planning);
            On(app, "tap", "Starten");
            if (app.Dialog?.Title == "Planning")
            {
                // Storage is planned for tomorrow.
                app.Answer("OK");
            }
            // A tag answer is given only for the NFC plannings. "Cancel" closes the prompt and
            // then takes the fallback to GPS.
            if (tag != null)
            {
                app.Answer(tag);
            }
            if (tag == "Cancel")
            {
                app.Tap("Werkt de tag niet?");
                app.Tap("Ik kan de tag niet bereiken");
            }

            // A refusal can come as a dialog or as text on the page; the render is used as the
            // failure message.
            Assert.True(app.Dialog?.Message == shown || app.FindText(shown) != null, app.Render());
            // In no row may a start be sent, since each case ends before the start questions are
            // answered.
            Assert.DoesNotContain(Server.Received, r => (string)r["Kind"] == "StartPlanning");
        }

        [Fact]
        public void Background_jobs_wait_while_the_gateway_is_away_and_run_when_it_returns_and_a_failed_login_stays_failed()
        {
            // A data folder of its own, which the second session reopens to read the jobs written
            // by the first.
            var data = Path.Combine(Path.GetTempPath(), "core-jobs-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The wrong password leaves a failed login job behind; the correct one is typed
                // afterwards on the same page.
                using (var app = StartAs("jan", "wrong", "51.05,3.72", data))
                {
                    app.Type("Password", "jan-2024");
                    app.Tap("Aanmelden");
                    // The gateway goes away.
                    Dispose();
                    app.Tap("Shop |  -  | Gent");
                    On(app, "tap", "Starten");
                    app.Answer("Nee");
                    app.Back();
                    app.Command("menu");
                    app.Tap("Synchronisatie");
                    // While the gateway is away, the upload job stays in Created with the Shop
                    // GUID in its line.
                    Assert.Contains($"item: Created | ExecutionUpload |  ( | {Shop} | ) |", app.Render());

                    StartGateway();
                    app.Command("menu");
                    app.Tap("Planning");
                    // The refresh makes the waiting job run against the restarted gateway.
                    app.Tap("(pull to refresh)");
                    Assert.Equal(Shop, Sent("StartPlanning").Texts("PlanningGuids").Single());
                    app.Command("menu");
                    app.Tap("Synchronisatie");
                    Assert.Contains($"item: Finished | ExecutionUpload |  ( | {Shop} | ) |", app.Render());
                }

                // The failed login's job is written as failed.
                using (var app = CoreStart.Start($"http://{Address}/", new SessionOptions { DataFolder = data }))
                {
                    // A new session on the same data folder shows that the failed login job was
                    // stored as Failed.
                    app.Command("menu");
                    app.Tap("Synchronisatie");
                    Assert.Contains("item: Failed | Login_Authentication |", app.Render());
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void A_failed_upload_is_recreated_for_a_retry_of_its_own_registration()
        {
            // Shop is planned without check-in and out: its start holds no location, on which the upload fails.
            Server.Planning(Shop)["HasCheckInAndOut"] = false;
            using var app = StartAs("jan", "jan-2024", "51.05,3.72");
            app.Tap("Shop |  -  | Gent");
            On(app, "tap", "Starten");
            app.Answer("Nee");
            app.Back();
            app.Command("menu");
            app.Tap("Synchronisatie");
            // Only the ExecutionUpload lines of the synchronisation page; the failed one and its
            // recreated retry must both name Shop.
            var uploads = app.Render().Split('\n').Where(l => l.Contains("| ExecutionUpload |")).ToList();
            Assert.Contains(uploads, l => l.Contains("item: Failed"));
            Assert.All(uploads, l => Assert.Contains($"( | {Shop} | )", l));
        }

        private static AppSession StartAs(string user, string password, string location, string data = null)
        {
            var app = CoreStart.Start($"http://{Address}/", new SessionOptions { Location = location, DataFolder = data });
            // Overslaan skips the first screen so that the login fields are shown.
            app.Tap("Overslaan");
            app.Type("Username", user);
            app.Type("Password", password);
            app.Type("Hostname", "demo");
            app.Tap("Aanmelden");
            return app;
        }

        /// <summary>A command of the Host on the first line (of that kind) that holds the text.</summary>
        private static void On(AppSession app, string command, string text, string kind = null, string typed = null)
            => Assert.Null(app.Command($"{command} " + app.OnUi(() =>
            {
                // Render refreshes Items on the UI thread so that the numbers match the screen the
                // command will act on; First throws if no item matches, which fails the test.
                app.Screen.Render();
                return app.Screen.Items.First(i => (kind == null || i.Kind == kind) && i.Text.Contains(text)).Number;
            }) + (typed == null ? "" : " " + typed)));

        /// <summary>The body of the last upload of this kind the gateway holds.</summary>
        private JsonNode Sent(string kind) => Server.Received.Last(r => (string)r["Kind"] == kind)["Body"];
    }
}
