/*
 * Drives the app's task, commercial-question, HR and document pages through a headless session
 * started by StartLoggedIn, then checks both the rendered screen and what the in-process gateway
 * recorded through Server. Plannings and Sent read the gateway's stored plannings and received
 * requests. On reaches fields that have no x:Name by the bracketed id on their rendered screen
 * line. Some tests change the gateway while the app runs, through Dispose and StartGateway or by
 * editing an account's JSON, and then watch how the pages react. One test swaps the global popup
 * navigation for PopupLog and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Headless;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using StaffApp.Gateway;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// 004's extra and internal tasks and commercial questions (the planning's "+"), HR requests and documents
    /// (the menu), through its own pages against the gateway stand-in in this process.
    /// </summary>
    public sealed class TaskAndHrJobTests : CoreTests
    {
        /// <summary>
        /// The customer is found by part of its name, then a location, an existing contract and a
        /// description are chosen. The task must come back both as a planning row on screen and as
        /// exactly one downloaded planning carrying the chosen location and contract.
        /// </summary>
        [Fact]
        public void Extra_task_for_an_existing_customer_is_planned_today_and_downloaded()
        {
            using var app = StartLoggedIn();
            app.Command("menu");
            app.Tap("(Plus.png)");
            app.Answer("Extra taak");

            // Typing only the first letters of the name is enough for the search list to offer the
            // customer tapped next.
            On(app, "type", "\"Zoeken\"", "Bak");
            app.Tap("Bakery Janssens");
            app.Tap("Storage, Veldstraat 40, 9000 Gent");
            app.Tap("Bestaand contract");
            app.Tap("Weekly cleaning shop");
            On(app, "type", "\"Omschrijving\"", "Clean the storage racks");
            app.Tap("Toevoegen aan planning");

            // The confirmation dialog has to be answered before the planning page is back.
            // WaitUntil then polls the render, and passing the render as the assertion message
            // shows the screen when the row never appears.
            Assert.Equal("De taak werd aan de planning van vandaag toegevoegd", app.WaitForDialog().Message);
            app.Answer("OK");
            Assert.True(app.WaitUntil(() => app.Render().Contains("Taak: Clean the storage racks |")), app.Render());
            // Single fails on zero or several matches, so exactly one downloaded planning may
            // carry this description.
            var planning = Plannings().Single(p => (string)p["TaskDescription"] == "Clean the storage racks");
            Assert.Equal("Storage, Veldstraat 40, 9000 Gent", (string)planning["LocationName"]);
            Assert.Equal("6d5c4b3a-6666-4162-8f06-000000000101", (string)planning["ContractGuid"]);
        }

        [Fact]
        public void Extra_task_for_a_new_customer_refuses_missing_fields_then_takes_its_one_location_and_a_category()
        {
            using var app = StartLoggedIn();
            app.Command("menu");
            app.Tap("(Plus.png)");
            app.Answer("Extra taak");
            app.Tap("(Plus.png)");

            // With every field empty, tapping add reports only the name. Once the name is filled,
            // the street is the next refusal, so the checks are met in that order.
            app.Tap("Klant toevoegen");
            Assert.NotNull(app.FindText("Naam is verplicht"));
            On(app, "type", "\"Naam klant\"", "Garage Peeters");
            app.Tap("Klant toevoegen");
            Assert.NotNull(app.FindText("Straat is verplicht"));
            On(app, "type", "\"Straat\"", "Dorpstraat");
            On(app, "type", "\"Nummer\"", "5");
            On(app, "type", "\"Gemeente\"", "Gent");
            On(app, "type", "\"Postcode\"", "9000");
            app.Tap("Klant toevoegen");

            Assert.NotNull(app.FindText("Garage Peeters"));
            // This customer has one location, so unlike the existing-customer test, no location is
            // tapped before the contract choice.
            app.Tap("Garage Peeters");
            app.Tap("Nieuw contract");
            app.Tap("Window cleaning");
            app.Tap("Toevoegen aan planning");
            app.Answer("OK");

            // The planning is found by customer name; its city and category id show that the new
            // customer's address and the chosen category reached the gateway.
            var planning = Plannings().Single(p => (string)p["CustomerName"] == "Garage Peeters");
            Assert.Equal("Gent", (string)planning["LocationCity"]);
            Assert.Equal("c0a7e9d0-2222-4d2e-8b02-00000000d002", (string)planning["ContractCategoryGuid"]);
        }

        [Fact]
        public void Internal_task_of_a_listed_type_is_planned_today_and_downloaded()
        {
            using var app = StartLoggedIn();
            app.Command("menu");
            app.Tap("(Plus.png)");
            app.Answer("Interne taak");

            // Pick addresses the list by its x:Name, so On is not needed for it.
            app.Pick("InternalTaskList", "Maintenance of the van");
            On(app, "type", "\"Omschrijving\"", "Winter tyres");
            app.Tap("Toevoegen aan planning");

            Assert.Equal("De interne taak werd toegevoegd", app.WaitForDialog().Message);
            app.Answer("OK");
            // An internal task's row joins its type and its description with a colon.
            Assert.True(app.WaitUntil(() => app.Render().Contains("Taak: Maintenance of the van: Winter tyres |")), app.Render());
            // A search for text the internal task does not hold must leave it out of the render.
            app.Tap("(Search.png)");
            app.Type("SearchEntry", "shop");
            Assert.DoesNotContain("Maintenance of the van", app.Render());
        }

        [Fact]
        public void Commercial_question_is_sent_to_the_gateway_and_confirmed_on_the_planning()
        {
            // The question goes out only when name, phone and email pass the app's checks; the
            // gateway then holds one CommercialQuestion body with these values.
            using var app = OpenCommercialQuestion();
            app.Type("CustomerName", "Hotel Zonneweelde");
            app.Type("CustomerPhone", "09 333 44 55");
            app.Type("CustomerEmail", "info@hotel.test");

            app.Tap("Versturen");

            Assert.NotNull(app.FindText("De vraag werd verstuurd"));
            var question = Sent("CommercialQuestion").Single();
            Assert.Equal("Hotel Zonneweelde info@hotel.test", $"{question.Text("CustomerName")} {question.Text("CustomerEmail")}");
        }

        /// <summary>
        /// Each row spoils one field and keeps the other two valid, so the message shown can only
        /// come from that field's check; the international phone format counts as invalid here.
        /// </summary>
        [Theory]
        [InlineData("", "09 333 44 55", "info@hotel.test", "Verplicht")]
        [InlineData("Hotel Zonneweelde", "+32 9 333 44 55", "info@hotel.test", "Ongeldig telefoonnummer")]
        [InlineData("Hotel Zonneweelde", "09 333 44 55", "info-at-hotel.test", "Ongeldig e-mailadres")]
        public void Commercial_question_with_a_missing_name_or_a_bad_phone_or_email_is_refused_with_the_apps_message(string name, string phone, string email, string message)
        {
            using var app = OpenCommercialQuestion();
            app.Type("CustomerName", name);
            app.Type("CustomerPhone", phone);
            app.Type("CustomerEmail", email);

            app.Tap("Versturen");

            // The send button still being found means the form stays open, and an empty Sent list
            // shows that nothing reached the gateway.
            Assert.NotNull(app.FindText(message));
            Assert.NotNull(app.FindText("Versturen"));
            Assert.Empty(Sent("CommercialQuestion"));
        }

        [Fact]
        public void Internal_task_and_commercial_question_with_the_gateway_away_show_the_error_and_keep_the_form()
        {
            using var app = StartLoggedIn();
            app.Command("menu");
            app.Tap("(Plus.png)");
            app.Answer("Interne taak");
            app.Pick("InternalTaskList", "Maintenance of the van");
            // Dispose is called with the form filled and before the tap, so the request is made
            // with the gateway away; the dialog shows the app's generic failure text.
            Dispose();
            app.Tap("Toevoegen aan planning");
            Assert.Equal("Je aanvraag kon niet verwerkt worden, probeer opnieuw", app.WaitForDialog().Message);
            app.Answer("OK");
            // The add button still on screen shows that the form was kept after the error.
            Assert.NotNull(app.FindText("Toevoegen aan planning"));
            // The gateway is started again before going back, so the commercial question page
            // opens normally before it too is cut off.
            StartGateway();
            app.Back();

            app.Tap("(Plus.png)");
            app.Answer("Commerciele vraag");
            app.Type("CustomerName", "Hotel Zonneweelde");
            app.Type("CustomerPhone", "09 333 44 55");
            app.Type("CustomerEmail", "info@hotel.test");
            Dispose();
            app.Tap("Versturen");
            // Here the failure shows as inline text, not as a dialog, and no control may stay
            // rendered as disabled, so the user can send again.
            Assert.NotNull(app.FindText("Er is een onbekende fout opgetreden"));
            Assert.DoesNotContain("(disabled)", app.Render());
            // The test ends with the gateway running again, as it found it.
            StartGateway();
        }

        [Fact]
        public void Vacation_request_over_the_days_left_is_refused_with_the_gateways_count_and_one_within_them_listed_in_its_year()
        {
            using var app = StartLoggedIn();
            app.Tap("Mijn HR");
            app.Tap("Verlof");
            // The start is the first of March of next year, moved forward to its Monday. (Monday −
            // weekday + 7) % 7 gives the days to add: a Wednesday (3) gives (1 − 3 + 7) % 7 = 5,
            // and a Monday gives 0.
            var start = new DateTime(DateTime.Today.Year + 1, 3, 1);
            start = start.AddDays(((int)DayOfWeek.Monday - (int)start.DayOfWeek + 7) % 7);

            app.Tap("(Plus.png)");
            On(app, "pick", "\"Kies een reden\"", "Vacation");
            On(app, "type", "date:", start.ToString("yyyy-MM-dd"));
            // The second date field (nth 1) is the end. Monday plus 18 days is the Friday two
            // weeks later, 15 weekdays, which is more than the 12 the gateway reports as left.
            On(app, "type", "date:", start.AddDays(18).ToString("yyyy-MM-dd"), 1);
            app.Tap("Aanvragen");
            Assert.Equal("Er blijven maar 12 dagen Vacation over", app.WaitForDialog().Message);
            app.Answer("OK");
            // Moving the end to the Friday of the first week asks for five weekdays, and 12 − 5
            // leaves the 7 of the next message.
            On(app, "type", "date:", start.AddDays(4).ToString("yyyy-MM-dd"), 1);
            app.Tap("Aanvragen");
            Assert.Equal("Vacation: nog 7 dagen", app.WaitForDialog().Message);
            app.Answer("OK");

            // One "+" tap reaches the request's year, where the new row is listed with its
            // requested state.
            app.Tap("+");
            var row = $"Vacation | {start:dd/MM/yyyy} - {start.AddDays(4):dd/MM/yyyy} | Aangevraagd";
            Assert.True(app.WaitUntil(() => app.FindText(row) != null), app.Render());
            app.Tap(row);
            Assert.NotNull(app.FindText("Aangevraagd"));
            // Only one request is stored for that year, so the refused 18-day request never became
            // one.
            Assert.Single(Server.HrRequests(Server.Account("demo", "1001"), start.Year));
            app.Back();
            // The loop taps "-" once per year, from the request's year down to the year of the day
            // 365 days ago. When that is last year, this takes two taps and shows last year's
            // approved request.
            for (var year = start.Year; year > DateTime.Today.AddDays(-365).Year; year--)
            {
                app.Tap("-");
            }
            Assert.Contains("| Goedgekeurd", app.Render());
            // The account's second HrRequest (index 1) is changed on the gateway; the pull to
            // refresh must download it again to show the refused state.
            Server.Account("demo", "1001")["HrRequests"][1]["ApprovalState"] = "Refused";
            app.Tap("(pull to refresh)");
            Assert.Contains("| Geweigerd", app.Render());
        }

        [Fact]
        public void Vacation_requests_in_two_columns_list_their_states_and_a_new_one_joins_the_list_with_its_detail()
        {
            using var app = StartLoggedIn();
            app.Tap("Instellingen");
            app.Tap("Weergave");
            app.Tap("Twee kolommen");
            app.Command("menu");
            app.Tap("Mijn HR");
            app.Tap("Verlof");
            // This is the next weekday from tomorrow, so a request starting and ending on it
            // counts one day, and 12 − 1 leaves the 11 of the message.
            var day = DateTime.Today.AddDays(1);
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
            {
                day = day.AddDays(1);
            }

            app.Tap("(Plus.png)");
            On(app, "pick", "\"Kies een reden\"", "Vacation");
            On(app, "type", "date:", day.ToString("yyyy-MM-dd"));
            On(app, "type", "date:", day.ToString("yyyy-MM-dd"), 1);
            app.Tap("Aanvragen");
            Assert.Equal("Vacation: nog 11 dagen", app.WaitForDialog().Message);
            app.Answer("OK");

            // In two columns, the new request is selected in the list and its detail, holding the
            // date, is shown beside it.
            Assert.Contains($"item: Vacation | {day:dd/MM/yyyy} | Aangevraagd (selected)", app.Render());
            Assert.NotNull(app.FindText(day.ToString("dd/MM/yyyy")));
        }

        [Fact]
        public void Other_request_refuses_empty_fields_then_sends_the_varia_mail()
        {
            using var app = StartLoggedIn();
            app.Tap("Mijn HR");
            app.Tap("Andere vraag");

            // Sending with both fields empty must show the required message before the filled form
            // goes out as one HrVariaMail.
            app.Tap("Versturen");
            Assert.NotNull(app.FindText("Verplicht"));
            On(app, "type", "\"Onderwerp\"", "New work shoes");
            On(app, "type", "editor:", "My safety shoes are worn out, size 43.");
            app.Tap("Versturen");

            Assert.NotNull(app.FindText("Je aanvraag werd verstuurd"));
            Assert.Equal("New work shoes", Sent("HrVariaMail").Single().Text("Subject"));
        }

        [Fact]
        public void My_document_downloads_under_the_busy_popup_and_opens_in_the_viewer()
        {
            // PopupNavigation.Instance is global, so the logger wraps the current instance and the
            // finally block puts it back even when an assertion fails.
            var popups = new PopupLog(PopupNavigation.Instance);
            PopupNavigation.Instance = popups;
            try
            {
                using var app = StartLoggedIn();
                app.Tap("Mijn documenten");
                app.Tap("Mijn documenten");

                app.Tap("payslip-jan-2025-03.pdf");

                // The download lands in the session's data folder under Documents; the toast names
                // that path, and the file holds the document's text.
                var file = Path.Combine(app.DataFolder, "Documents", "payslip-jan-2025-03.pdf");
                Assert.Contains($"(toast) The viewer for application/pdf would open {file}", app.Render());
                Assert.Contains("Payslip March 2025, Jan Peeters", File.ReadAllText(file));
                // The busy popup is the only one pushed, and the empty stack afterwards shows it
                // was popped again.
                Assert.Equal(new[] { "BusyPopupPage" }, popups.Shown);
                Assert.Empty(popups.PopupStack);
            }
            finally
            {
                PopupNavigation.Instance = popups.Inner;
            }
        }

        private static AppSession OpenCommercialQuestion()
        {
            var app = StartLoggedIn();
            app.Command("menu");
            app.Tap("(Plus.png)");
            app.Answer("Commerciele vraag");
            return app;
        }

        /// <summary>
        /// A command on the nth screen line holding this text, for fields the page names by no x:Name.
        /// </summary>
        private static void On(AppSession app, string verb, string text, string argument, int nth = 0)
        {
            // Only lines starting with "[" are candidates, and ElementAt throws when fewer than
            // nth + 1 of them contain the text. The id is what lies between "[" and the first "]":
            // "[7] …" gives "7".
            var line = app.Render().Split('\n').Where(l => l.StartsWith("[") && l.Contains(text)).ElementAt(nth);
            // The command's reply must be null; any other reply fails the test at this call.
            Assert.Null(app.Command($"{verb} {line.Substring(1, line.IndexOf(']') - 1)} {argument}"));
        }

        /// <summary>
        /// These are the plannings the gateway holds for the account the tests log in with.
        /// </summary>
        private IEnumerable<JsonNode> Plannings() => Server.Plannings(Server.Account("demo", "1001"));

        /// <summary>
        /// Every received request is filtered by its Kind and only its Body is yielded, so callers
        /// read the payload's fields directly.
        /// </summary>
        private IEnumerable<JsonNode> Sent(string kind) => Server.Received.Where(r => (string)r["Kind"] == kind).Select(r => r["Body"]);

        /// <summary>
        /// The popup navigation, noting the popups shown.
        /// </summary>
        private sealed class PopupLog : IPopupNavigation
        {
            public PopupLog(IPopupNavigation inner) => Inner = inner;

            public IPopupNavigation Inner { get; }

            public List<string> Shown { get; } = new List<string>();

            /// <summary>
            /// Stack reads go to the wrapped navigation, so assertions see the real popup stack.
            /// </summary>
            public IReadOnlyList<PopupPage> PopupStack => Inner.PopupStack;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // The page's type name is noted before forwarding, so a push that throws is still
                // counted.
                Shown.Add(page.GetType().Name);
                return Inner.PushAsync(page, animate);
            }

            public Task PopAsync(bool animate = true) => Inner.PopAsync(animate);
        }
    }
}
