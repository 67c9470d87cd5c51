// Stand-in for Plugin.Permissions' CrossPermissions (not served by NuGet here). This machine has no
// permission dialogs: every permission answers granted, and the app settings that would open are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new GrantedPermissions();

        private class GrantedPermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() => CheckPermissionStatusAsync(new T().Permission);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
                Task.FromResult(permissions.Distinct().ToDictionary(permission => permission, permission => PermissionStatus.Granted));

            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => CheckPermissionStatusAsync(new T().Permission);

            /// <summary>
            /// This stub never asks for a rationale, whereas on Android the plugin asks the system
            /// whether one should be shown.
            /// </summary>
            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

            public bool OpenAppSettings()
            {
                Console.WriteLine("(the app's settings would open)");
                return true;
            }
        }
    }
}
