// Stand-in for the phone head that starts 004 (StaffApp.Core; no head in the tree does): the container
// (UnityConfig.Initialize), the head's services registered on it, the runner of the synchronisation messages
// (003's SynchronizationManager.Init), the gateway's address (the settings Api.Url and Api.Server that point
// the app at this machine), then new App() and its start.
using System;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Nfc;
using Infrastructure.Shared.Version;
using StaffApp.Core;
using StaffApp.Core.DeviceSpecific;
using StaffApp.Core.Services.Contract;
using StaffApp.Shared;
using Unity;

namespace Headless
{
    public static class CoreStart
    {
        /// <summary>The runner of the started app's synchronisation messages (held here: MessagingCenter holds its subscribers weakly).</summary>
        public static CoreSynchronization Synchronization { get; private set; }

        /// <summary>Starts 004 on a fresh headless platform against the gateway at <paramref name="gatewayUrl"/> (its base address).</summary>
        public static AppSession Start(string gatewayUrl, SessionOptions options = null)
        {
            options = options ?? new SessionOptions();
            var register = options.Register;
            options.AppAssemblies = new[] { typeof(App).Assembly };
            options.Register = session =>
            {
                UnityConfig.Initialize();
                var container = UnityConfig.Container;
                container.RegisterInstance<IAppVersionNumber>(new CoreAppVersionNumber());
                container.RegisterInstance<IInstalledApplications>(new InstalledApplications());
                container.RegisterInstance<IOpenSygic>(new OpenSygic(session.Platform));
                container.RegisterInstance<IFileManagement>(new FileManagement(session.Platform));
                container.RegisterInstance<INfcTagScanner>(new NfcTagScanner());
                container.RegisterType<IMediaSelector, MediaSelector>();
                container.RegisterInstance<IImageResizer>(new ImageResizer());
                Synchronization?.Dispose();
                Synchronization = new CoreSynchronization(session.Ui);
                Synchronization.Init();
                register?.Invoke(session);
            };
            var gateway = new Uri(gatewayUrl);
            Api.Url = new Uri(gateway, "api/").ToString();
            Api.Server = gateway.Host;
            return AppSession.Start(() => new App(), options);
        }
    }
}
