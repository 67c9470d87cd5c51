// Stand-in for what Forms.Init installs on a phone as Device.PlatformServices: the main thread, timers, text
// sizes, the runtime platform. There are no native views, so sizes are a rough guess from the text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Main-thread work, tickers and timers go through the session's UiThread; sizes are estimated
    /// from text.
    /// </summary>
    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly UiThread ui;

        public HeadlessPlatformServices(UiThread ui, string runtimePlatform)
        {
            this.ui = ui;
            RuntimePlatform = runtimePlatform;
        }

        public string RuntimePlatform { get; }

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public bool IsInvokeRequired => !ui.IsCurrentThread;

        /// <summary>The addresses Device.OpenUri was asked to open.</summary>
        public List<Uri> OpenedUris { get; } = new List<Uri>();

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new HeadlessTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => GetHash(input);

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws here, where Android gives the app its isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform");

        public void OpenUriAction(Uri uri)
        {
            // Records and prints the address instead of starting a viewer as Android does.
            OpenedUris.Add(uri);
            Console.WriteLine($"[Device] would open {uri}");
        }

        public void QuitApplication() => Console.WriteLine("[Device] the app asked to quit");

        /// <summary>Android's text sizes, so FontSize="Large" and the like resolve.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        /// <summary>Device.StartTimer: the callback runs on the main thread after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Entry)?.Placeholder;
            // A rough estimate in place of native measuring: "Hello" asks 40 wide and 20 high, at
            // least 8 wide; no text asks 40.
            double width = text != null ? Math.Max(8, text.Length * 8) : 40;
            if (!double.IsInfinity(widthConstraint))
            {
                width = Math.Min(width, widthConstraint);
            }
            return new SizeRequest(new Size(width, 20), new Size(Math.Min(width, 8), 20));
        }
    }
}
