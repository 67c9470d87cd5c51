// Stand-in for the phone head and the phone's screen: starts an app on the headless platform (what 003's
// MainActivity does for 002), prints its screen as text and takes the user's commands from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using Plugin.Media;
using Serilog;
using Serilog.Events;

namespace Headless.Host
{
    /// <summary>
    /// Reads the app name and then flag-value pairs from the arguments, returning 2 on an even
    /// argument count or an unknown app. It sends logs and trace output to standard error, then
    /// starts the chosen session and runs it between standard input and output.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: dotnet run --project stubs/Host -- staffapp [--assigner URL] | core [--gateway URL] [--data DIR] [--photos DIR] [--location LAT,LON]";

        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 1; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            if (args.Length == 0 || args.Length % 2 == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            // The logs go to standard error, so standard output holds the screens alone.
            Log.Logger = new LoggerConfiguration().MinimumLevel.Information()
                .WriteTo.Console(standardErrorFromLevel: LogEventLevel.Verbose).CreateLogger();
            // 001's Logger writes through System.Diagnostics.Debug.
            System.Diagnostics.Trace.Listeners.Add(new SerilogTraceListener());
            CrossMedia.PhotoFolder = Option(options, "--photos", null);
            var sessionOptions = new SessionOptions
            {
                DataFolder = Option(options, "--data", Path.Combine(Path.GetTempPath(), "staffapps-host", args[0])),
                Location = Option(options, "--location", null),
                RethrowErrors = false,
                Log = message => Log.Information(message),
                Error = error => Log.Error(error, "The app threw on the UI thread")
            };
            AppSession session;
            switch (args[0])
            {
                case "staffapp":
                    session = StaffAppStart.Start(Option(options, "--assigner", "http://127.0.0.1:5080/"), sessionOptions);
                    break;
                case "core":
                    session = CoreStart.Start(Option(options, "--gateway", "http://127.0.0.1/"), sessionOptions);
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
            using (session)
            {
                Log.Information("Data folder {Folder}", session.DataFolder);
                session.Run(Console.In, Console.Out, Console.IsInputRedirected);
            }
            Log.CloseAndFlush();
            return 0;
        }

        private static string Option(Dictionary<string, string> options, string name, string fallback)
            => options.TryGetValue(name, out var value) ? value : fallback;
    }
}
