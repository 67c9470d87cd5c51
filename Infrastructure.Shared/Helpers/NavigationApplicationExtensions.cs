using System;
using System.Linq;

namespace Infrastructure.Shared.Helpers
{
    public static class NavigationApplicationExtensions
    {
        private static readonly string[] Names =
        {
            "Maps", "Apple Maps", "Google Maps", "Waze", "Sygic", "Sygic Lite", "Sygic Lite 2", "Sygic Lite 3",
            "Sygic Fleet", "Sygic Truck", "Sygic Taxi", "Sygic Car & Bike"
        };

        /// <summary>
        /// The name the user picks the app by.
        /// </summary>
        public static string Name(this NavigationApplication application)
        {
            return Names[(int)application];
        }

        /// <summary>
        /// The app a name stands for; null for any other text (such as a cancelled choice).
        /// </summary>
        public static NavigationApplication? ToNavigationApplication(this string name)
        {
            var index = Array.IndexOf(Names, name);
            return index < 0 ? (NavigationApplication?)null : (NavigationApplication)index;
        }
    }
}
