// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: the web application on 127.0.0.1
// serving the routes of the Refit interfaces that 004's UnityConfig binds (Services.IBackendService
// and Services.IActionService) under /api, plus the file downloads their answers point at.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace StaffApp.Gateway
{
    public static class GatewayServer
    {
        /// <summary>
        /// Builds the server on address:port (a loopback address; port 0 takes a free port) with the
        /// state of the seed file.
        /// </summary>
        public static WebApplication Build(int port, string seedPath, string address = "127.0.0.1")
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls($"http://{address}:{port}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            // The state is a service too, so a test can read what the app sent.
            var state = GatewayState.Load(seedPath);
            builder.Services.AddSingleton(state);

            var app = builder.Build();
            var tokens = new GatewayTokens(state);

            app.Use(async (context, next) =>
            {
                await next();
                Console.WriteLine($"gateway: {context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}");
            });

            var api = app.MapGroup("/api");
            BackendRoutes.Map(api, state, tokens);
            ActionRoutes.Map(api, state, tokens);
            return app;
        }

        /// <summary>
        /// The address the started server listens on, ending in "/".
        /// </summary>
        public static string BaseUrl(WebApplication app)
        {
            var addresses = app.Services.GetService(typeof(IServer)) is IServer server
                ? server.Features.Get<IServerAddressesFeature>()?.Addresses
                : null;
            return addresses?.First().TrimEnd('/') + "/";
        }

        /// <summary>
        /// An absolute URL on this server for a path the seed holds ("/api/files/...").
        /// </summary>
        public static string Absolute(HttpRequest request, string path)
        {
            return path != null && path.StartsWith("/") ? $"{request.Scheme}://{request.Host}{path}" : path;
        }
    }
}
