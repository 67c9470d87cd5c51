// Stand-in for Xamarin.Essentials BrowserLaunchMode (the package's values).
namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }
}
