// Stand-in for Plugin.Permissions' BasePermission (not served by NuGet here): a permission named by its type.
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }
}
