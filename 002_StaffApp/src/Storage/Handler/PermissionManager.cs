using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Com.Sage.AllaRix.Storage.Handler
{
    /// <summary>
    /// Asks the user for a permission that has not been granted yet.
    /// </summary>
    public static class PermissionManager
    {
        /// <summary>
        /// Returns the status of the permission, requesting it first when it is not granted.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status == PermissionStatus.Granted)
            {
                return status;
            }
            var answers = await CrossPermissions.Current.RequestPermissionsAsync(permission);
            return answers.TryGetValue(permission, out var answer) ? answer : status;
        }
    }
}
