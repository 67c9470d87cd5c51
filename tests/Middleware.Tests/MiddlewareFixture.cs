using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Middleware;

namespace Middleware.Tests
{
    /// <summary>
    /// The middleware stand-in started in-process on a free 127.0.0.1 port with a fresh copy of its seed.
    /// </summary>
    public sealed class MiddlewareFixture : IAsyncDisposable
    {
        private readonly WebApplication app;

        private MiddlewareFixture(WebApplication app, MiddlewareState state)
        {
            this.app = app;
            State = state;
        }

        public MiddlewareState State { get; }

        /// <summary>
        /// The server's base URL, ending in "/": the assigner's address and the middleware's.
        /// </summary>
        public string Url => app.Urls.First() + "/";

        public static async Task<MiddlewareFixture> StartAsync()
        {
            var state = MiddlewareState.Load(Path.Combine(AppContext.BaseDirectory, "middleware-seed.json"));
            var app = MiddlewareServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" }, state);
            await app.StartAsync();
            return new MiddlewareFixture(app, state);
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
