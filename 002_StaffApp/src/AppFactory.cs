using System;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using StaffApp;
using Version = System.Version;
using Xamarin.Forms;

namespace StaffApp
{
    /// <summary>A class to support building the App which is provided by the reusable base library.</summary>
    public class AppFactory
    {
        /// <summary>Gets the application.</summary>
        /// <returns>The application.</returns>
        public static App GetApp()
            => new App(
                AppType.EMPLOYEE,
                () => new Board(),
                new Version(2,11,4),
                new Version(2018, 12, 2),
                new Version(10, 2, 0)
                );
    }
}
