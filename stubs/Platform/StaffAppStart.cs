// Stand-in for 003's MainActivity, which starts 002 (the staff app) on a phone: the head's services, the
// assigner address (the setting that points the app at this machine), AppFactory.GetApp() and its start.
using Com.Sage.AllaRix.Reusable.Communication;
using StaffApp;
using StaffApp.UIElements;
using Xamarin.Forms;

namespace Headless
{
    public static class StaffAppStart
    {
        /// <summary>Starts 002 on a fresh headless platform; the app asks <paramref name="assignerUrl"/> for its middleware.</summary>
        public static AppSession Start(string assignerUrl, SessionOptions options = null)
        {
            options = options ?? new SessionOptions();
            var register = options.Register;
            options.AppAssemblies = new[] { typeof(AppFactory).Assembly, typeof(MiddlewareRequest).Assembly };
            options.Register = session =>
            {
                AllaRixServices.Register(typeof(AppFactory).Assembly);
                DependencyService.RegisterSingleton<IToast>(new Toast(session.Platform));
                register?.Invoke(session);
            };
            MiddlewareRequest.AssignerURL = assignerUrl;
            return AppSession.Start(AppFactory.GetApp, options);
        }
    }
}
