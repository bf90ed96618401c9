using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace ValvoLix.Helper
{
    /// <summary>
    /// Asks for a permission when it is not yet granted, and returns the resulting status.
    /// </summary>
    public static class CheckPermission
    {
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if (results.ContainsKey(permission))
                    status = results[permission];
            }
            return status;
        }
    }
}
