// Stand-in for Plugin.Permissions' CameraPermission (not served by NuGet here).
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class CameraPermission : BasePermission
    {
        public CameraPermission() : base(Permission.Camera)
        {
        }
    }
}
