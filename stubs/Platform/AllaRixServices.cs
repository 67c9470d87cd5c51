// Stand-in for the registrations of a phone head for 001 (AllaRix): the services 003 supplies to 001's code.
using System.Reflection;
using Com.Sage.AllaRix.Reusable.FileHandling;
using Com.Sage.AllaRix.Reusable.Interfaces;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler;
using Xamarin.Forms;

namespace Headless
{
    public static class AllaRixServices
    {
        /// <summary>Registers IMobileFile, IFirebaseTokenHandler, IFirebaseLogger and IVersionNumberHandler.</summary>
        public static void Register(Assembly appAssembly)
        {
            DependencyService.RegisterSingleton<IMobileFile>(new MobileFile());
            DependencyService.RegisterSingleton<IFirebaseTokenHandler>(new FirebaseTokenHandler());
            DependencyService.RegisterSingleton<IFirebaseLogger>(new FirebaseLogger());
            DependencyService.RegisterSingleton<IVersionNumberHandler>(new VersionNumberHandler(appAssembly));
        }
    }
}
