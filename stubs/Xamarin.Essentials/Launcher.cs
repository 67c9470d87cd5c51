// Stand-in for Xamarin.Essentials Launcher: this machine starts no other app and says what would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[Launcher] would open {uri ?? throw new ArgumentNullException(nameof(uri))}");
            return Task.CompletedTask;
        }
    }
}
