/*
 * Stands in for the Xamarin.Forms platform services so that UI elements can be built without a
 * device. Install replaces the static Device.PlatformServices, so every test in the assembly
 * shares it; that is why parallel runs are turned off.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// Forms and the session are static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StaffApp.Tests
{
    /// <summary>
    /// The least of Device.PlatformServices that building the UI elements needs: main-thread work runs at once, text sizes are fixed.
    /// </summary>
    internal sealed class FormsServices : IPlatformServices
    {
        public static void Install() => Device.PlatformServices = new FormsServices();

        public string RuntimePlatform => "Test";

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// With IsInvokeRequired false and BeginInvokeOnMainThread calling the action directly,
        /// main-thread work finishes before the call returns.
        /// </summary>
        public bool IsInvokeRequired => false;

        public void BeginInvokeOnMainThread(Action action) => action();

        /// <summary>
        /// Tickers, timers, streams, storage, URIs and quitting throw NotSupportedException, so a
        /// test that reaches them fails at once.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Both hashes return the input unchanged.
        /// </summary>
        public string GetHash(string input) => input;

        public string GetMD5Hash(string input) => input;

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every named font size is 14, whatever the element.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        /// <summary>
        /// Native measuring returns an empty size request.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }
}
