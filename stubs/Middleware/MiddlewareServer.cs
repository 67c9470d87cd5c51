// Stand-in for the middleware that 001/002 call, and for the assigner's endpoint that names it.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;

namespace Middleware
{
    /// <summary>
    /// Builds the server on 127.0.0.1 (port 5080 unless --urls says otherwise) over the given state.
    /// </summary>
    public static class MiddlewareServer
    {
        public static WebApplication Build(string[] args, MiddlewareState state)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            var app = builder.Build();
            LoginRoutes.Map(app, state);
            PasswordRoutes.Map(app, state);
            BoardRoutes.Map(app, state);
            DocumentRoutes.Map(app, state);
            TimeRoutes.Map(app, state);
            AbsenceRoutes.Map(app, state);
            FieldRoutes.Map(app, state);
            RefundRoutes.Map(app, state);
            ReceiptRoutes.Map(app, state);
            // A route the server does not have still answers with a Content-Type, which the app needs.
            app.MapFallback(() => Wire.Text(404, "Unbekannte Anfrage"));
            return app;
        }
    }
}
