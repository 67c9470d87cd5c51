// Stand-in for Plugin.Permissions' LocationWhenInUsePermission (not served by NuGet here).
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class LocationWhenInUsePermission : BasePermission
    {
        public LocationWhenInUsePermission() : base(Permission.LocationWhenInUse)
        {
        }
    }
}
