// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: the start of the server.
// `dotnet run --project stubs/Gateway -- [--port N] [--seed FILE]` listens on http://127.0.0.1:N/api/
// (N is 80 unless given, the port that 004's ConnectionHelper probes) with the state of the seed file.
using System;
using Microsoft.Extensions.Hosting;
using System.IO;

namespace StaffApp.Gateway
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 80;
            var seed = Path.Combine(AppContext.BaseDirectory, "gateway-seed.json");
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--seed")
                {
                    seed = args[i + 1];
                }
            }

            var app = GatewayServer.Build(port, seed);
            app.Start();
            Console.WriteLine($"gateway: listening on {GatewayServer.BaseUrl(app)}api/ with {seed}");
            app.WaitForShutdown();
        }
    }
}
