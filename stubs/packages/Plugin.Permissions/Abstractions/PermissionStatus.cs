// Stand-in for Plugin.Permissions.Abstractions.PermissionStatus (not served by NuGet here): the answer to a permission.
namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Unknown,
        Granted,
        Disabled
    }
}
