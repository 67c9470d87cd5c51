// Stand-in for Xamarin.Essentials Browser: this machine opens no browser and says what would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static async Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            var target = new Uri(uri);
            Console.WriteLine($"[Browser] would open {target} ({launchMode})");
            await Task.CompletedTask;
        }
    }
}
