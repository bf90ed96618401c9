// Stand-in for Plugin.Permissions (+ .Abstractions): every permission is answered with CrossPermissions.Status (Granted).
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new HeadlessPermissions();
        /// <summary>Test hook: the status every check and request answers (default Granted).</summary>
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;
    }

    public class HeadlessPermissions : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(CrossPermissions.Status);
        /// <summary>
        /// No system prompt is shown, unlike Plugin.Permissions, which asks the user on the device;
        /// each requested permission gets the current CrossPermissions.Status.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var d = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions) d[p] = CrossPermissions.Status;
            return Task.FromResult(d);
        }
    }
}
