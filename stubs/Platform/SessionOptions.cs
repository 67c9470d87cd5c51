// Part of the headless platform: how an app session is set up (the phone's state before the app starts).
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Headless
{
    public sealed class SessionOptions
    {
        /// <summary>The app's data folder (HOME; TMPDIR and Documents below it). Null: a fresh folder, deleted at the end.</summary>
        public string DataFolder { get; set; }

        /// <summary>The phone's position as "LAT,LON", or null for location services switched off.</summary>
        public string Location { get; set; }

        public string RuntimePlatform { get; set; } = Device.Android;

        /// <summary>The app's assemblies, scanned for [assembly: Dependency].</summary>
        public Assembly[] AppAssemblies { get; set; } = Array.Empty<Assembly>();

        /// <summary>Registers the platform services of the phone head; runs on the UI thread before the app is created.</summary>
        public Action<AppSession> Register { get; set; }

        /// <summary>True (tests): what the app throws on the UI thread is rethrown by the waits. False (Host): only logged.</summary>
        public bool RethrowErrors { get; set; } = true;

        /// <summary>Receives the platform's log (Forms' warnings, opened dialogs, toasts, errors of the app).</summary>
        public Action<string> Log { get; set; }

        /// <summary>Receives what the app throws on the UI thread (default: to <see cref="Log"/>).</summary>
        public Action<Exception> Error { get; set; }

        /// <summary>How long a command may take before the waits give up.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
    }
}
