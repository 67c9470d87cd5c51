/*
 * Checks that the staff app, pointed at a fixed local address, opens its login page and answers a
 * login with an empty email with its own message.
 */
using Headless;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Platform.Tests
{
    public class StartTests
    {
        [Fact]
        public void Staff_app_starts_to_its_login_page_and_an_empty_email_shows_the_apps_message()
        {
            using var session = StaffAppStart.Start("http://127.0.0.1:9/");
            Assert.NotNull(session.Find<Entry>("User"));
            Assert.NotNull(session.Find<Button>("LoginButton"));

            session.Tap("LoginButton");

            // 001's text in the phone's language (German on a German phone, else English).
            Assert.Contains(session.WaitForDialog().Message, new[] { "Please enter an user-e-mail.", "Bitte geben Sie eine Benutzer-Email an." });
        }
    }
}
