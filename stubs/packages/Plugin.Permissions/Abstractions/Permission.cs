// Stand-in for Plugin.Permissions.Abstractions.Permission (not served by NuGet here): what the app asks access to.
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        LocationWhenInUse,
        Photos,
        Storage
    }
}
