// Part of the Host: the trace and debug output (001's Logger, the analytics events) goes to the Serilog console.
using System.Diagnostics;
using Serilog;

namespace Headless.Host
{
    public class SerilogTraceListener : TraceListener
    {
        public override void Write(string message) => WriteLine(message);

        public override void WriteLine(string message)
        {
            if (message.Contains(" ERROR "))
            {
                Log.Error(message);
            }
            else
            {
                Log.Information(message);
            }
        }
    }
}
