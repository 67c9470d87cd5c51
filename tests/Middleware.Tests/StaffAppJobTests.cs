/*
 * Drives the staff app end to end through its pages against a middleware server that the base
 * class starts fresh for each test. The tests cover login, restoring a saved session, logout,
 * password change and reset, the board menu, the dashboard and the balances page. Each test opens
 * an app session with Start, logs in through the shared LogIn helper and reads labels, dialogs or
 * list sources on the UI thread via OnUi. Some tests also read or change the server's state
 * directly, either to check what the app sent or to cause a reaction. SetPassword fills the
 * password form that both the change and the reset flow use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Com.Sage.AllaRix.Reusable.Interfaces;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Headless;
using StaffApp;
using StaffApp.DataObjects;
using Xamarin.Forms;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// Jobs: 002 started the way the Host starts it, driven through its pages against the
    /// middleware stand-in.
    /// </summary>
    public sealed class StaffAppJobTests : StaffAppTests
    {
        /// <summary>
        /// Confirmation text that both the change and the reset flow must show, so the two tests
        /// compare against the same message.
        /// </summary>
        private const string Changed = "Ihr Passwort wurde geändert.";

        /// <summary>
        /// The seeded password must reach the board, and a wrong one must bring the server's
        /// wrong-login message and leave the app on the login page; a null refusal marks the
        /// success case.
        /// </summary>
        [Theory]
        [InlineData(AnnaPassword, null)]
        [InlineData("Sommer2024!", LoginRoutes.WrongLogin)]
        public void Login_takes_the_stored_password_only(string password, string refusal)
        {
            using var app = Start();
            LogIn(app, Anna, password);
            if (refusal == null)
            {
                // The Name label sits on the board, so seeing the user's full name there proves
                // the login went through; a null from Find turns into a failed Equal rather than
                // an exception.
                Assert.Equal("Anna Berger", app.Find<Label>("Name")?.Text);
            }
            else
            {
                // The refusal comes as a dialog, so the test waits for it before checking that no
                // navigation happened.
                Assert.Equal(refusal, app.WaitForDialog().Message);
                Assert.IsType<LoginPage>(app.CurrentPage);
            }
        }

        [Fact]
        public void A_second_start_with_the_saved_session_lands_on_the_board()
        {
            // A unique temp folder gives both starts the same persisted data while keeping out
            // data from other runs; the finally block deletes it recursively.
            var folder = Path.Combine(Path.GetTempPath(), "middleware-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The first app is disposed before the second starts, so whatever the second one
                // shows must come from the folder and not from a live instance.
                using (var first = Start(folder))
                {
                    LogIn(first, Anna, AnnaPassword);
                }
                using var second = Start(folder);
                // No LogIn call here: the name on the board shows that the saved session was
                // restored at start.
                Assert.Equal("Anna Berger", second.Find<Label>("Name")?.Text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Logout_ends_the_session_on_the_server_and_returns_to_the_login_page()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            // The session id is captured before logout so that it can be checked against the
            // server afterwards.
            var session = app.OnUi(() => SessionHandling.Instance.LoggedOnUser.UserSession);

            Menu(app, "Logout");

            Assert.IsType<LoginMethodPage>(app.CurrentPage);
            // The server may end the session after the page has already changed, so WaitUntil
            // polls until the server no longer maps the session to a user.
            Assert.True(app.WaitUntil(() => server.State.UserForSession(session) == null));
        }

        [Fact]
        public void A_changed_password_is_the_only_one_the_next_login_takes()
        {
            // This app is disposed before the next start, so the later login has to go to the
            // server with whatever password it now holds.
            using (var app = Start())
            {
                LogIn(app, Anna, AnnaPassword);
                Menu(app, "Passwort ändern");
                SetPassword(app, AnnaPassword, "Herbst2026!");
                Assert.Equal(Changed, app.WaitForDialog().Message);
            }
            using var next = Start();
            // The old password must be refused; after the dialog only the password is retyped,
            // because the app stays on the password step and keeps the email.
            LogIn(next, Anna, AnnaPassword);
            Assert.Equal(LoginRoutes.WrongLogin, next.WaitForDialog().Message);
            next.Answer("OK");
            next.Type("Password", "Herbst2026!");
            next.Tap("LoginButton");
            Assert.Equal("Anna Berger", next.Find<Label>("Name")?.Text);
        }

        [Fact]
        public void A_forgotten_password_is_reset_with_the_mailed_token()
        {
            using var app = Start();
            // Typing the email and tapping once moves the app to the password step, where the
            // forgot-password link is.
            app.Type("User", Ben);
            app.Tap("LoginButton");
            app.Tap("ForgotPassword");
            app.Answer("OK");
            // The reset token is the last space-separated word of the newest mail the server
            // queued, so this depends on the mail ending with the token.
            var token = server.State.Outbox.Last().Split(' ').Last();

            // The token goes into the old-password field of the same form used for a normal
            // change.
            SetPassword(app, token, "Fruehling2026!");
            Assert.Equal(Changed, app.WaitForDialog().Message);
            app.Answer("OK");
            app.Type("Password", "Fruehling2026!");
            app.Tap("LoginButton");

            Assert.Equal("Ben Kraus", app.Find<Label>("Name")?.Text);
        }

        /// <summary>
        /// Entries are joined by '|' in the expected order; the second user's flags allow fewer
        /// entries, which shows the menu is filtered per user.
        /// </summary>
        [Theory]
        [InlineData(Anna, AnnaPassword, "Anna Berger", "Geplante Abwesenheiten|Meine Nettozettel|Meine Reisen/Spesenbelege|Meine Salden|Kalender|Meine Zeitnachweise|Mitarbeiter werben|Arbeitgeber bewerten|Whistleblowing|Passwort ändern|Logout")]
        [InlineData(Ben, BenPassword, "Ben Kraus", "Geplante Abwesenheiten|Passwort ändern|Logout")]
        public void The_board_menu_holds_the_entries_the_users_flags_allow_the_version_and_the_name(string email, string password, string name, string entries)
        {
            using var app = Start();
            LogIn(app, email, password);
            // The menu command opens the board's master page so that its list and its texts can be
            // found.
            app.Command("menu");

            // The titles are read straight from the menu list's item source on the UI thread, so
            // the bound order is what gets compared.
            var menu = app.OnUi(() => ((Board)app.App.MainPage).Master.FindByName<ListView>("MenuItemsListView").ItemsSource.Cast<BoardMenuItem>().Select(i => i.Title));
            Assert.Equal(entries.Split('|'), menu);
            // The expected version is whatever the registered version handler returns, so no
            // number is hard-coded.
            var version = app.OnUi(() => DependencyService.Get<IVersionNumberHandler>().GetVersionNumber());
            Assert.NotNull(app.FindText(version));
            Assert.NotNull(app.FindText(name));
        }

        /// <summary>
        /// For each user one grid shows the flex-time balance and the other must stay hidden; the
        /// label and value names switch between the plain and the icon variant, and hiddenGrid
        /// names the grid that must be invisible.
        /// </summary>
        [Theory]
        [InlineData(Anna, AnnaPassword, "FirstLabel", "Gleitzeitsaldo :", "FirstText", "12:30 Std.", "FirstBalanceGridWithIcon")]
        [InlineData(Ben, BenPassword, "FirstLabelWithIcon", "Gleitzeitsaldo :", "FirstTextWithIcon", "-1:20 Std.", "FirstBalanceGrid")]
        public void The_dashboard_shows_the_header_lines_or_else_the_balances(string email, string password, string labelName, string label, string valueName, string value, string hiddenGrid)
        {
            using var app = Start();
            LogIn(app, email, password);
            Assert.Equal(label, app.Find<Label>(labelName)?.Text);
            Assert.Equal(value, app.Find<Label>(valueName)?.Text);
            Assert.False(app.OnUi(() => ((BoardDetail)app.CurrentPage).FindByName<Grid>(hiddenGrid).IsVisible));
        }

        [Fact]
        public void The_dashboard_lists_the_last_payslip_and_the_create_menu_opens_its_pages()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            // Takes the dashboard's to-do items and requires exactly one payslip among them;
            // Single fails on none or on several.
            var payslip = app.OnUi(() => ((IEnumerable<object>)((BoardDetail)app.CurrentPage).ToDoView.ItemsSource).OfType<PaySlip>().Single());
            Assert.Equal(("05/2025", "5", "2025"), (payslip.Subtitle, payslip.Month, payslip.Year));

            app.Tap("CreateButton");
            var sheet = app.WaitForDialog();
            // The action sheet's cancel button is filtered out, so only the four create choices
            // are compared, in order.
            Assert.Equal(new[] { "Spesenbeleg", "Reise", "Abwesenheitsantrag", "Krankbuchung" }, sheet.Buttons.Where(b => b != sheet.Cancel));
            app.Answer("Krankbuchung");
            Assert.IsType<SickNoteCreationPage>(app.CurrentPage);
        }

        [Fact]
        public void The_balances_page_lists_the_users_balances()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            Menu(app, "Meine Salden");
            // Each entry is its title and its right-hand info joined by a space, for example
            // 'Resturlaub 14,5 Tage'.
            var balances = app.OnUi(() => ((StandardListPage)app.CurrentPage).StandardListView.ItemsSource.Cast<StandardListElement>().Select(b => b.Title + " " + b.InfoToTheRight));
            Assert.Equal(new[] { "Gleitzeitsaldo 12:30 Std.", "Resturlaub 14,5 Tage", "Überstunden 3:15 Std." }, balances);
        }

        [Fact]
        public void A_session_the_server_dropped_logs_the_app_out_with_its_message()
        {
            using var app = Start();
            LogIn(app, Anna, AnnaPassword);
            // Closes the app's session on the server directly, without the app knowing, so the
            // next request it makes runs into an invalid session.
            server.State.CloseSession(app.OnUi(() => SessionHandling.Instance.LoggedOnUser.UserSession));

            Menu(app, "Meine Salden");

            // The logout follows an asynchronous server reply, hence the polling; the open dialogs
            // are then searched by title because other dialogs may be open as well.
            Assert.True(app.WaitUntil(() => app.CurrentPage is LoginMethodPage));
            Assert.Contains(app.OnUi(() => app.Platform.OpenDialogs.Select(d => d.Title).ToList()), t => t == "Session ungültig");
        }

        /// <summary>
        /// Fills the three password fields: the first takes either the current password or a mailed
        /// reset token, and the new password is typed twice so the field and its repeat match.
        /// </summary>
        private static void SetPassword(AppSession app, string oldPasswordOrToken, string password)
        {
            app.Type("OldPassword", oldPasswordOrToken);
            app.Type("NewPassword", password);
            app.Type("NewPasswordRepeat", password);
            app.Tap("ButtonSetPassword");
        }
    }
}
