/*
 * Exercises the planning pages against the gateway, each test started logged in at a fixed phone
 * location through StartAt. The tests cover the list's day groups, refresh and search, the
 * detail's actions, the two-column tablet layout, and the day time registration. The gateway's
 * planning is changed through Server, and what the app uploaded is read back from Server.Received.
 * Opened links and phone numbers are checked in the redirected Console output. TapLine taps by the
 * number a rendered screen line carries.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Headless;
using StaffApp.Gateway;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// 004's planning: the list, the detail, the two-column layout and the day time registration, through
    /// its own pages against the gateway stand-in, the phone at 51.05,3.72.
    /// </summary>
    public sealed class PlanningJobTests : CoreTests
    {
        /// <summary>
        /// The GUID of the shop planning in the gateway seed. It is used to edit that planning and
        /// to match the arrival notice's PlanningGuid.
        /// </summary>
        private const string Shop = "a1b2c3d4-7777-4273-9007-000000000101";

        [Fact]
        public void Planning_list_groups_by_day_with_times_and_distances_refreshes_toggles_and_searches()
        {
            using var app = StartAt("51.05,3.72");
            // The header of tomorrow's group in Dutch, for example "dinsdag 03/02" when today is 2
            // February 2026.
            var tomorrow = DateTime.Today.AddDays(1).ToString("dddd dd/MM", new CultureInfo("nl"));
            // Today's group, labelled "vandaag", lists Shop and then Building B, followed by
            // tomorrow's header and Storage.
            Assert.Matches("label: vandaag\\n.*link: Shop \\|  -  \\| Gent\\n.*link: Building B .*\\n.*label: " + tomorrow + "\\n.*link: Storage ", app.Render());

            // After the toggle the lines show each planning's distance from the phone and its time
            // span.
            app.Tap("(list_groupbydate.png)");
            Assert.NotNull(app.FindText("Shop | 0.5 km | 08:00 - 10:00 | Gent"));

            // The edit reaches only the gateway. The app shows 08:30 only after the pull to
            // refresh fetches it again.
            Server.Planning(Shop)["StartTime"] = "08:30";
            app.Tap("(pull to refresh)");
            Assert.NotNull(app.FindText("Shop | 0.5 km | 08:30 - 10:00 | Gent"));

            app.Tap("(Search.png)");
            // "bakery" hides Building B but keeps Storage, although Storage's line lacks the word,
            // so the search matches more than the shown text.
            app.Type("SearchEntry", "bakery");
            Assert.Null(app.FindText("Building B | 4.3 km | 13:00 - 16:30 | Mariakerke"));
            Assert.NotNull(app.FindText("Storage | 0.1 km | 09:00 - 12:00 | Gent"));
        }

        [Fact]
        public void Planning_detail_shows_addresses_and_contacts_notifies_arrival_navigates_calls_and_opens_attachments()
        {
            // The app writes "would open ..." lines to the console for the links it opens. They
            // are captured here, and the console is restored in finally.
            var console = new StringWriter();
            var before = Console.Out;
            Console.SetOut(console);
            try
            {
                using var app = StartAt("51.05,3.72");
                // Returns as soon as the page is shown (the list's wait for its close held the tap for the Host's 30 s).
                app.Tap("Shop |  -  | Gent");
                Assert.Equal("Shop", app.CurrentPage.Title);
                Assert.Matches("Kerkstraat 12\\n.*9000 Gent\\n.*\\+32 9 123 45 67\\n.*\\n.*An Janssens - Owner\\n", app.Render());

                TapLine(app, "De klant laten weten dat je onderweg bent?");
                Assert.NotNull(app.FindText("De klant werd verwittigd"));
                // The app uploaded an arrival notification whose body carries the shop planning's
                // GUID.
                Assert.Contains(Server.Received, r => (string)r["Kind"] == "ArrivalNotification" && r["Body"].Text("PlanningGuid") == Shop);

                TapLine(app, "Navigeren");
                // Picks Waze from the choice of navigation apps.
                app.Answer("Waze");
                // Taps the line one below the line that holds the mobile number.
                TapLine(app, "+32 475 12 34 56", 1);
                app.Tap("floor-plan.pdf");
                Assert.Matches("The viewer for application/pdf would open .*/Documents/floor-plan.pdf", app.Render());
                // The link carries the shop's coordinates 51.0543,3.7174, with the comma encoded
                // as %2C, not the phone's 51.05,3.72.
                Assert.Contains("would open https://waze.com/ul?ll=51.0543%2C3.7174&navigate=yes", console.ToString());
                Assert.Contains("would open tel:+32 475 12 34 56", console.ToString());

                // The planning of tomorrow allows no arrival notice.
                app.Back();
                app.Tap("Storage |  -  | Gent");
                // Storage is tomorrow's planning, and its detail has no arrival prompt.
                Assert.DoesNotContain("De klant laten weten", app.Render());
            }
            finally
            {
                Console.SetOut(before);
            }
        }

        [Fact]
        public void Two_columns_show_the_list_beside_the_detail_of_the_tapped_planning()
        {
            using var app = StartAt("51.05,3.72");
            app.Command("menu");
            app.Tap("Instellingen");
            app.Tap("Weergave");
            app.Tap("Twee kolommen");
            app.Command("menu");
            app.Tap("Planning");
            // With two columns chosen, the planning entry opens the TabletPlanning page.
            Assert.Equal("TabletPlanning", app.CurrentPage.GetType().Name);

            app.Tap("Building B |  -  | Mariakerke");
            // One render holds both the list lines and the tapped Building B's address.
            Assert.Matches("link: Shop .*\\n.*link: Building B .*\\n(.*\\n)*.*label: Industrieweg 7\\n.*label: 9030 Mariakerke\\n", app.Render());

            app.Tap("Shop |  -  | Gent");
            Assert.NotNull(app.FindText("Kerkstraat 12"));
            // Tapping Shop replaces the detail instead of adding a second one.
            Assert.Null(app.FindText("Industrieweg 7"));

            // The detail's bar follows its registration after each upload, as in one column.
            TapLine(app, "Starten");
            app.Answer("Ja");
            app.Tap("Ja");
            app.Tap("(fab_done.png)");
            app.Tap("Pauze");
            app.Tap("Hervatten");
            // After Pauze and then Hervatten, the bar shows Pauze again.
            Assert.NotNull(app.FindText("Pauze"));
        }

        [Fact]
        public void Day_time_registration_starts_pauses_resumes_and_stops_and_its_job_uploads_the_day()
        {
            using var app = StartAt("51.05,3.72");
            app.Tap("Start dag");
            // "0\ds" matches only 00 to 09 seconds, so the render must happen within ten seconds
            // of the start.
            Assert.Matches("label: Vandaag\\n.*label: : \\n.*label: 0h 00m 0\\ds\\n.*button: Pauze\\n.*button: Stop dag\\n", app.Render());

            app.Tap("Pauze");
            app.Tap("Hervatten");
            app.Tap("Stop dag");
            app.Answer("Ja");

            Assert.NotNull(app.FindText("Start dag"));
            // Single fails unless exactly one day registration was uploaded.
            var day = Server.Received.Single(r => (string)r["Kind"] == "DayRegistration")["Body"];
            // StartTime is turned into local time before taking its date, so the check compares
            // against the local today.
            Assert.Equal(DateTime.Today, day.Date("StartTime")?.ToLocalTime().Date);
            Assert.True(day.Date("EndTime") > day.Date("StartTime"));
            Assert.True(TimeSpan.Parse(day.Text("BreakTime")) > TimeSpan.Zero);
        }

        private static AppSession StartAt(string location)
        {
            // Unlike Start in CoreTests, this passes a location. It ends on the page shown right
            // after login, without opening the menu.
            var app = CoreStart.Start($"http://{Address}/", new SessionOptions { Location = location });
            app.Tap("Overslaan");
            LogIn(app);
            return app;
        }

        /// <summary>Taps the line that holds the text, or the one that many lines below it.</summary>
        private static void TapLine(AppSession app, string text, int below = 0)
            => app.Command("tap " + app.OnUi(() =>
            {
                // Rendering first makes Items and their numbers match the current screen. First
                // throws when no line holds the text.
                app.Screen.Render();
                return app.Screen.Items.First(i => i.Text.Contains(text)).Number + below;
            }));
    }
}
