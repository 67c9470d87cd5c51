using System;
using System.Globalization;
using System.IO;
using Headless;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// 004's planning: the list, the detail, the two-column layout and the day time registration, through
    /// its own pages against the gateway stand-in, the phone at 51.05,3.72.
    /// </summary>
    public sealed class PlanningJobTests : CoreTests
    {
        private const string Shop = "a1b2c3d4-7777-4273-9007-000000000101";

        [Fact]
        public void Planning_list_groups_by_day_with_times_and_distances_refreshes_toggles_and_searches()
        {
            using var app = StartAt("51.05,3.72");
            var tomorrow = DateTime.Today.AddDays(1).ToString("dddd dd/MM", new CultureInfo("nl"));
            Assert.Matches("label: vandaag\\n.*link: Shop \\|  -  \\| Gent\\n.*link: Building B .*\\n.*label: " + tomorrow + "\\n.*link: Storage ", app.Render());

            app.Tap("(list_groupbydate.png)");
            Assert.NotNull(app.FindText("Shop | 0.5 km | 08:00 - 10:00 | Gent"));

            Server.Planning(Shop)["StartTime"] = "08:30";
            app.Tap("(pull to refresh)");
            Assert.NotNull(app.FindText("Shop | 0.5 km | 08:30 - 10:00 | Gent"));

            app.Tap("(Search.png)");
            app.Type("SearchEntry", "bakery");
            Assert.Null(app.FindText("Building B | 4.3 km | 13:00 - 16:30 | Mariakerke"));
            Assert.NotNull(app.FindText("Storage | 0.1 km | 09:00 - 12:00 | Gent"));
        }

        private static AppSession StartAt(string location)
        {
            var app = CoreStart.Start($"http://{Address}/", new SessionOptions { Location = location });
            app.Tap("Overslaan");
            LogIn(app);
            return app;
        }
    }
}
