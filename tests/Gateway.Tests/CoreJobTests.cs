/*
 * Drives the app's start, login, main menu, settings, synchronization and state sending through
 * its own pages in a headless AppSession. Each test runs against the gateway that CoreTests starts
 * for it. Controls are found and tapped by their Dutch texts. Pages are checked by the type name
 * of MainPage, and stored state is checked through State. One test reuses a data folder across two
 * starts, and another swaps the global Serilog logger for a sink to catch what the app reports.
 */
using System;
using System.IO;
using System.Linq;
using Headless;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using StaffApp.Core;
using StaffApp.Core.Store;
using StaffApp.Gateway;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// 004's start, login and main menu through its own pages, started the way the Host does, against the
    /// gateway stand-in in this process.
    /// </summary>
    public sealed class CoreJobTests : CoreTests
    {
        [Fact]
        public void Start_shows_the_intro_once_then_the_login_in_the_downloaded_texts()
        {
            // A unique folder lets both starts below share the stored state. The finally block
            // deletes it even when an assertion fails.
            var data = Path.Combine(Path.GetTempPath(), "core-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var app = Start(data))
                {
                    Assert.NotNull(app.FindText("Raadpleeg je planning onderweg"));
                    app.Tap("Overslaan");
                    Assert.Equal("Login", Page(app));
                    // The placeholder's text is none of the app's built-in ones: it came with the localizations.
                    Assert.Equal("Gebruikersnaam", app.Find<Entry>("Username").Placeholder);
                }

                // The second start on the same folder goes straight to Login, because the first
                // run's skip of the intro was stored.
                using (var app = Start(data))
                {
                    Assert.Equal("Login", Page(app));
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void Login_refuses_a_wrong_password_with_the_apps_message_and_opens_the_menu_with_the_right_one()
        {
            using var app = Start();
            app.Tap("Overslaan");

            // The wrong password keeps the app on Login with the app's own message. The next LogIn
            // uses the default password.
            LogIn(app, "wrong");
            Assert.NotNull(app.FindText("Gebruikersnaam, wachtwoord of hostnaam is fout"));
            Assert.Equal("Login", Page(app));

            LogIn(app);
            Assert.Equal("Master", Page(app));
            // After login the master page shows the seed's planning, so the shop's line is on the
            // rendered screen.
            Assert.Contains("Shop |  -  | Gent", app.Render());
            app.Command("menu");
            Assert.NotNull(app.FindText("Demo Cleaning"));
            Assert.NotNull(app.FindText("Instellingen"));
        }

        [Fact]
        public void Logout_returns_to_the_login_with_the_token_cleared()
        {
            using var app = StartLoggedIn();
            // The token is set after login and is checked below to become an empty string, not
            // null.
            Assert.False(string.IsNullOrEmpty(State(app).LastKnownLoginState.AuthenticationToken));

            app.Tap("Afmelden");

            Assert.Equal("Login", Page(app));
            Assert.Equal("", State(app).LastKnownLoginState.AuthenticationToken);
        }

        [Fact]
        public void Settings_language_changes_the_texts_after_the_next_login()
        {
            using var app = StartLoggedIn();
            app.Tap("Instellingen");
            app.Tap("Taal");

            // Choosing a language returns to Login. The new texts appear only after logging in
            // again, checked by "Settings" being present and "Instellingen" absent.
            app.Tap("English");

            Assert.Equal("Login", Page(app));
            LogIn(app, button: "Aanmelden");
            app.Command("menu");
            Assert.NotNull(app.FindText("Settings"));
            Assert.Null(app.FindText("Instellingen"));
        }

        [Fact]
        public void Settings_layout_two_columns_shows_the_tablet_planning_and_reset_clears_the_stores()
        {
            using var app = StartLoggedIn();
            app.Tap("Instellingen");
            app.Tap("Weergave");
            app.Tap("Twee kolommen");
            app.Command("menu");

            app.Tap("Planning");
            Assert.NotNull(app.FindText("Geen planning beschikbaar"));

            app.Command("menu");
            app.Tap("Instellingen");
            app.Tap("Alle gegevens wissen");
            app.Answer("Ja");

            Assert.Equal("Login", Page(app));
            // Only the first eight characters of each file name are compared, so after the reset
            // the Documents folder must hold exactly one store, the AppState one.
            Assert.Equal(new[] { "AppState" }, Directory.GetFiles(Path.Combine(app.DataFolder, "Documents")).Select(f => Path.GetFileName(f).Substring(0, 8)));
        }

        [Fact]
        public void Synchronization_lists_the_jobs_with_their_states_and_sync_now_signals_the_job_management()
        {
            using var app = StartLoggedIn();
            app.Tap("Synchronisatie");
            Assert.Contains("Finished | PlanningDownload", app.Render());

            app.Command("tap 1");

            // WaitForDialog waits for the confirmation the app shows; its message is the check.
            Assert.Equal("De synchronisatie werd gestart", app.WaitForDialog().Message);
        }

        [Fact]
        public void Send_state_hands_the_zipped_stores_to_the_crash_reports()
        {
            var logged = new Sink();
            // Log.Logger is global, so it is saved and restored in finally. Test parallelization
            // is disabled for the assembly, so no other test logs while it is swapped.
            var before = Log.Logger;
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(logged).CreateLogger();
            try
            {
                using var app = StartLoggedIn();
                app.Tap("Toestand versturen");

                Assert.Equal("De toestand van de app werd verstuurd", app.WaitForDialog().Message);
                // The state is reported as a logged exception with the message "SendState", whose
                // rendered text names the zipped state.zip.
                Assert.Contains(logged.Events, e => e.Exception?.Message == "SendState" && e.RenderMessage().Contains("state.zip (zip,"));
            }
            finally
            {
                Log.Logger = before;
            }
        }

        /// <summary>
        /// Collects every event the app logs. A concurrent queue lets events emitted on other
        /// threads be enqueued while the test reads them.
        /// </summary>
        private sealed class Sink : ILogEventSink
        {
            public System.Collections.Concurrent.ConcurrentQueue<LogEvent> Events { get; } = new System.Collections.Concurrent.ConcurrentQueue<LogEvent>();

            public void Emit(LogEvent logEvent) => Events.Enqueue(logEvent);
        }
    }
}
