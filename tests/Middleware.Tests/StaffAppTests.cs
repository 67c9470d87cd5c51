using System.Threading.Tasks;
using Headless;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Middleware.Tests
{
    /// <summary>
    /// The base of 002's job tests: the middleware stand-in in this process for each test, the seeded
    /// users, and 002 started the way the Host starts it, logged in and moved through the menu.
    /// </summary>
    public abstract class StaffAppTests : IAsyncLifetime
    {
        protected const string Anna = "anna.berger@example.com";
        protected const string AnnaPassword = "Sommer2025!";
        protected const string Ben = "ben.kraus@example.com";
        protected const string BenPassword = "Winter2025!";

        protected MiddlewareFixture server;

        public async Task InitializeAsync() => server = await MiddlewareFixture.StartAsync();

        public async Task DisposeAsync() => await server.DisposeAsync();

        protected AppSession Start(string dataFolder = null) => StaffAppStart.Start(server.Url, new SessionOptions { DataFolder = dataFolder });

        protected static void LogIn(AppSession app, string email, string password)
        {
            app.Type("User", email);
            app.Tap("LoginButton");
            app.Type("Password", password);
            app.Tap("LoginButton");
        }

        protected static void Menu(AppSession app, string entry)
        {
            app.Command("menu");
            app.Tap(entry);
        }
    }
}
