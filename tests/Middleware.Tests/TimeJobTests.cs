/*
 * Drives the staff app's time features end to end: arrive and leave with and without a device
 * location, activity recording that the leave ends, creating, changing and deleting a time pair in
 * the calendar, and opening, forwarding and sharing time attests. Each test acts through
 * AppSession and then compares the page with what the server recorded, read through TimeRoutes and
 * BoardRoutes. Some pages hold an element name twice or build lines in code without names. For
 * these, the private Do, Pick and Line helpers render the screen on the UI thread, choose a screen
 * line by element, kind or title text, and send a command with that line's number.
 */
using System;
using System.Globalization;
using System.Linq;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Headless;
using Middleware;
using StaffApp;
using StaffApp.DataObjects;
using StaffApp.TimeBooking.View;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// Jobs: 002's time jobs (arrive and leave, activity recording, calendar, time attests)
    /// through its pages against the middleware stand-in.
    /// </summary>
    public sealed class TimeJobTests : StaffAppTests
    {
        /// <summary>
        /// With a location, arrive and leave go through; with null, the app refuses with a dialog
        /// before anything is booked.
        /// </summary>
        [Theory]
        [InlineData("48.14,11.58")]
        [InlineData(null)]
        public void Arrive_and_leave_are_booked_with_the_location_the_user_must_send(string location)
        {
            // Start accepts only a data folder, so the session is built here to pass the location
            // option.
            using var app = StaffAppStart.Start(server.Url, new SessionOptions { Location = location });
            LogIn(app, Anna, AnnaPassword);
            // pairs is read again after the bookings; on the refusal path Single shows the server
            // still holds its one earlier pair.
            var pairs = TimeRoutes.Pairs(server.State.User(Anna));
            var today = DateTime.Today.ToString("dd.MM.yyyy");

            app.Tap("TimeBookingPrimaryActionButton");
            if (location == null)
            {
                Assert.Equal("Bitte aktivieren Sie den Standort Dienst auf Ihrem Gerät, um Kommen/Gehen Buchungen durchzuführen.", app.WaitForDialog().Message);
                app.Answer("OK");
                Assert.Single(pairs);
                return;
            }
            // Both overlays are on the page, so each is found by its own name, and its buttons are
            // driven through the Do overload that matches the screen line by element.
            var arrive = app.Find<TimeBookingOverlay>("TimeOverlayArrive");
            // The argument begins with a space because Do appends it directly after the line
            // number in the command.
            Do(app, "pick", arrive.FindByName<Picker>("TimeReasonPicker"), " Homeoffice");
            Do(app, "tap", arrive.FindByName<Button>("ButtonApprove"));
            // The minutes are not fixed, since the time is the moment of the tap; the chosen
            // reason follows in brackets.
            Assert.Matches($"^Gekommen am {today} um ..:.. Uhr \\(Homeoffice\\)$", app.Find<Label>("timeInfo").Text);
            Assert.Equal("Gehen", app.Find<Button>("TimeBookingPrimaryActionButton").Text);

            app.Tap("TimeBookingPrimaryActionButton");
            Do(app, "tap", app.Find<TimeBookingOverlay>("TimeOverlayLeave").FindByName<Button>("ButtonApprove"));
            Assert.Matches($"^Gegangen am {today} um ..:.. Uhr$", app.Find<Label>("timeInfo").Text);
            Assert.Equal("Kommen", app.Find<Button>("TimeBookingPrimaryActionButton").Text);
            var pair = pairs.Last();
            // The reason is stored as a short code, and the coordinates come back with a space
            // after the comma, so '48.14,11.58' reads '48.14, 11.58' in both the from and the to
            // field.
            Assert.Equal((today, "HO", "48.14, 11.58", "48.14, 11.58"), ((string)pair["datum"], (string)pair["zvonabw"], (string)pair["zvongps"], (string)pair["zbisgps"]));
        }

        [Fact]
        public void Activity_recording_starts_changes_and_ends_with_the_leave()
        {
            using var app = StaffAppStart.Start(server.Url, new SessionOptions { Location = "48.14,11.58" });
            LogIn(app, Anna, AnnaPassword);
            // The subtitle label is kept and re-read inside WaitUntil, because the page updates
            // its text only after the server replies.
            var subtitle = app.Find<Label>("ActivityRecordingSubTitle");

            app.Tap("ActivityRecordingStack");
            app.Tap("Leistungserfassung starten");
            // Starting before the required pickers are filled must show the mandatory-field notice
            // instead of starting a record.
            Assert.Equal("Pflichtfeld nicht ausgefüllt", Line(app, "label", "Pflichtfeld"));
            Pick(app, "Projekt", "Messe München");
            Pick(app, "Kostenstelle", "Vertrieb");
            app.Tap("Leistungserfassung starten");
            Assert.True(app.WaitUntil(() => subtitle.Text.EndsWith(" / Projekt Messe München")));
            app.Tap("ActivityRecordingStack");
            // Closes the running record and opens a new one; the cost centre carries over, so only
            // the project is picked again, and both records end up with 4200.
            app.Tap("abschließen & Neu");
            Pick(app, "Projekt", "Umstellung Lohnbuchhaltung");
            app.Tap("Leistungserfassung starten");
            Assert.True(app.WaitUntil(() => subtitle.Text.EndsWith(" / Projekt Umstellung Lohnbuchhaltung")));

            // Leaving while a record runs must end it: the app says so in a dialog, and then the
            // subtitle switches to the last-booked text.
            app.Tap("TimeBookingSecondaryActionButton");
            Do(app, "tap", app.Find<TimeBookingOverlay>("TimeOverlayLeave").FindByName<Button>("ButtonApprove"));
            Assert.Equal("Ihre Leistungserfassung wird beendet.", app.WaitForDialog().Message);
            app.Answer("OK");
            Assert.True(app.WaitUntil(() => subtitle.Text.StartsWith("Zuletzt gebucht am " + DateTime.Today.ToString("dd.MM.yyyy"))));
            // Each activity record becomes 'project costcentre ended', where ended is True when
            // its 'bis' field is not empty; for example 'P-200 4200 True'.
            var records = BoardRoutes.List(server.State.User(Anna), "activityBookings").Select(b => $"{b["projekt"]} {b["kst"]} {(string)b["bis"] != ""}");
            Assert.Equal(new[] { "P-200 4200 True", "P-100 4200 True" }, records);
        }

        [Fact]
        public void My_times_create_change_and_delete_a_pair_and_the_server_refuses_an_invalid_one()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Kalender");
            var calendar = (CalendarPage)app.CurrentPage;
            // Joins the day list's titles with '|', so an empty day gives '' and one pair gives
            // '08:00 - 12:00'.
            Func<string> day = () => string.Join("|", ((System.Collections.IEnumerable)calendar.FindByName<ListView>("DayListView").ItemsSource).Cast<StandardListElement>().Select(e => e.Title));
            Assert.True(app.WaitUntil(() => app.FindText("+NEU") != null));

            app.Tap("+NEU");
            // The two time fields show no title, so they are found by their position among the
            // time lines: index 0 is the arrival time and index 1 the leave time.
            Do(app, "type", Line(app, "time", 0), " 08:00");
            Do(app, "type", Line(app, "time", 1), " 07:00");
            Do(app, "type", i => i.Kind == "entry" && i.Text.StartsWith("\"Projekt\""), " Messe München");
            app.Tap("Speichern");
            // A leave time before the arrival time is refused with a message and the form stays
            // open, so the leave time is corrected and the pair saved again.
            Assert.Equal("Die Gehen-Zeit muss nach der Kommen-Zeit liegen.", app.WaitForDialog().Message);
            app.Answer("OK");
            Do(app, "type", Line(app, "time", 1), " 12:00");
            app.Tap("Speichern");
            Assert.True(app.WaitUntil(() => day() == "08:00 - 12:00"));
            // The pair from 08:00 to 12:00 shows a duration of 4:00.
            Assert.NotNull(app.FindText("4:00"));
            // The calendar must also get an appointment on today's date, which can arrive after
            // the day list has updated.
            Assert.True(app.WaitUntil(() => calendar.FindByName<RadCalendar>("MyTimesCalendar").AppointmentsSource.Cast<Appointment>().Any(a => a.StartDate == DateTime.Today)));

            app.Tap("08:00 - 12:00");
            Do(app, "type", Line(app, "time", 1), " 12:30");
            app.Tap("Speichern");
            Assert.True(app.WaitUntil(() => day() == "08:00 - 12:30"));
            var pair = TimeRoutes.Pairs(server.State.User(Anna)).Last();
            // The project picked by its name is stored as its code, here P-200.
            Assert.Equal((DateTime.Today.ToString("dd.MM.yyyy"), "08:00", "12:30", "P-200"), ((string)pair["datum"], (string)pair["zvon"], (string)pair["zbis"], (string)pair["projekt"]));

            app.Tap("08:00 - 12:30");
            app.Tap("(delete_white.png)");
            app.Answer("OK");
            Assert.True(app.WaitUntil(() => day() == ""));
            // After the delete the server is back to one pair, the one it held before the test.
            Assert.Single(TimeRoutes.Pairs(server.State.User(Anna)));
        }

        [Fact]
        public void The_open_time_attest_of_last_month_opens_and_forwarding_archives_it()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            // The first day of the previous month: if today falls in month 3, month is day 1 of
            // month 2 and period is '02/yyyy'; the invariant culture keeps the quoted slash
            // literal.
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            var period = month.ToString("MM'/'yyyy", CultureInfo.InvariantCulture);

            app.Tap($"Zeitnachweis {period} | Bitte prüfen und zur Genehmigung weiterleiten");
            // The PDF must name the whole month, from its first day to its last, which is one
            // month on minus one day.
            Assert.Contains($"Zeitraum {month:dd.MM.yyyy} bis {month.AddMonths(1).AddDays(-1):dd.MM.yyyy}", DocumentJobTests.PdfText(app));
            app.Tap("Forward");
            Assert.Equal("Möchten Sie den Zeitnachweis zur Genehmigung weiterleiten?", app.WaitForDialog().Message);
            app.Answer("OK");
            Assert.Equal("Zeitnachweis wurde erfolgreich weitergeleitet", app.WaitForDialog().Message);
            app.Answer("OK");

            // After forwarding, the app is back on the dashboard and its to-do list must hold no
            // time attest; the server then lists that period with the forwarded status.
            Assert.True(app.WaitUntil(() => app.CurrentPage is BoardDetail && ((System.Collections.IEnumerable)((BoardDetail)app.CurrentPage).ToDoView.ItemsSource).OfType<TimeAttest>().Count() == 0));
            Assert.Contains(BoardRoutes.List(server.State.User(Anna), "timeAttests"), a => (string)a["Periode"] == period && (string)a["Status"] == "zur Genehmigung");
        }

        [Fact]
        public void The_time_attest_archive_lists_the_attests_and_opens_and_shares_one()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Meine Zeitnachweise");
            // The archive loads after navigation, so the test waits for a known entry before
            // tapping another one.
            Assert.True(app.WaitUntil(() => app.FindText("Periode: 05/2025 | Version: 1 | Status: genehmigt") != null));

            app.Tap("Periode: 06/2025 | Version: 2 | Status: genehmigt");
            Assert.Contains("02.06.2025  07:58 - 16:45  8:47 Std.", DocumentJobTests.PdfText(app));
            // Said returns the text that the tap produces, which must report sharing the attest
            // file.
            Assert.StartsWith("[Share] would share \"Zeitnachweis\": file ", DocumentJobTests.Said(() => app.Tap("Share")));
        }

        /// <summary>
        /// A user's command on the screen line of this element (for names a page holds twice).
        /// </summary>
        private static void Do(AppSession app, string command, Element element, string argument = "")
            => Do(app, command, i => i.Element == element, argument);

        /// <summary>
        /// Chooses the picker whose line text starts with the quoted title and picks the given
        /// choice.
        /// </summary>
        private static void Pick(AppSession app, string title, string choice)
            => Do(app, "pick", i => i.Kind == "picker" && i.Text.StartsWith($"\"{title}\""), " " + choice);

        /// <summary>
        /// The element of the n-th screen line of this kind (such as the time fields, which show no title).
        /// </summary>
        private static Element Line(AppSession app, string kind, int n)
            => app.OnUi(() =>
            {
                // Render refreshes the screen lines first, so that the positions match the page as
                // it is now.
                app.Screen.Render();
                return app.Screen.Items.Where(i => i.Kind == kind).ElementAt(n).Element;
            });

        /// <summary>
        /// Finds the first matching line's number on the UI thread and sends 'command number' plus
        /// the argument; a non-null reply fails the test.
        /// </summary>
        private static void Do(AppSession app, string command, Func<Screen.Item, bool> line, string argument = "")
        {
            var number = app.OnUi(() =>
            {
                app.Screen.Render();
                return app.Screen.Items.First(line).Number;
            });
            Assert.Null(app.Command($"{command} {number}{argument}"));
        }
    }
}
