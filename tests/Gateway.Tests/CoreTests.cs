using System;
using System.IO;
using Headless;
using StaffApp.Core;
using StaffApp.Core.Store;
using StaffApp.Gateway;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gateway.Tests
{
    /// <summary>
    /// The base of 004's job tests: the gateway stand-in in this process for each test, and 004 started the
    /// way the Host does, logged in as jan. The gateway listens on port 80, the port 004's connection check
    /// probes, of a loopback address of its own, so that a gateway started by hand on 127.0.0.1 or another
    /// test run does not hold it.
    /// </summary>
    public abstract class CoreTests : IDisposable
    {
        protected static readonly string Address = $"127.0.{new Random().Next(1, 255)}.{new Random().Next(1, 255)}";

        private Microsoft.AspNetCore.Builder.WebApplication gateway;

        protected CoreTests() => StartGateway();

        /// <summary>Starts the gateway with its seed's state (again, after a test stopped it with Dispose).</summary>
        protected void StartGateway()
        {
            gateway = GatewayServer.Build(80, Path.Combine(AppContext.BaseDirectory, "gateway-seed.json"), Address);
            gateway.StartAsync().GetAwaiter().GetResult();
        }

        public void Dispose() => gateway.DisposeAsync().AsTask().GetAwaiter().GetResult();

        /// <summary>What the gateway holds, with what the app sent it.</summary>
        protected GatewayState Server => (GatewayState)gateway.Services.GetService(typeof(GatewayState));

        protected static AppSession Start(string dataFolder = null)
            => CoreStart.Start($"http://{Address}/", new SessionOptions { DataFolder = dataFolder });

        protected static void LogIn(AppSession app, string password = "jan-2024", string button = "Aanmelden")
        {
            app.Type("Username", "jan");
            app.Type("Password", password);
            app.Type("Hostname", "demo");
            app.Tap(button);
        }

        protected static AppSession StartLoggedIn()
        {
            var app = Start();
            app.Tap("Overslaan");
            LogIn(app);
            app.Command("menu");
            return app;
        }

        protected static string Page(AppSession app) => app.OnUi(() => app.App.MainPage.GetType().Name);

        protected static AppState State(AppSession app) => UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>(true).Load().Result;
    }
}
