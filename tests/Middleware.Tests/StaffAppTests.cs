using System.Linq;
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

        /// <summary>
        /// The text of the first screen line of a kind whose text starts so.
        /// </summary>
        protected static string Line(AppSession app, string kind, string start)
            => app.OnUi(() =>
            {
                app.Screen.Render();
                return app.Screen.Items.First(i => i.Kind == kind && (i.Text ?? "").StartsWith(start)).Text;
            });

        /// <summary>
        /// A command on the nth screen line of a kind whose text starts so (the lines the pages build
        /// in code have no x:Name).
        /// </summary>
        protected static void On(AppSession app, string command, string kind, string start = "", int nth = 0)
        {
            var number = app.OnUi(() =>
            {
                app.Screen.Render();
                return app.Screen.Items.Where(i => i.Kind == kind && (i.Text ?? "").StartsWith(start)).ElementAt(nth).Number;
            });
            Assert.Null(app.Command(string.Format(command, number)));
        }
    }
}
