using System;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Headless;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Platform.Tests
{
    public class StartTests
    {
        [Fact]
        public void Login_page_with_an_empty_email_shows_the_apps_message()
        {
            using var session = AppSession.Start(() => new App(AppType.EMPLOYEE, () => new ContentPage(), new Version(2, 11, 4), new Version(2018, 12, 2), new Version(10, 2, 0)),
                new SessionOptions { Register = _ => AllaRixServices.Register(typeof(App).Assembly), Log = Console.WriteLine });
            Console.WriteLine(session.Render());
            Assert.NotNull(session.Find<Entry>("User"));
            Assert.NotNull(session.Find<Button>("LoginButton"));

            session.Tap("LoginButton");

            Console.WriteLine(session.Render());
            Assert.Equal("Please enter an user-e-mail.", session.WaitForDialog().Message);
        }
    }
}
