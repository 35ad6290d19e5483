using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Fitness.Shared.Components
{
    public static class PermissionComponent
    {
        /// <summary>
        /// Asks the user only when the permission is not granted yet, and returns the final status.
        /// </summary>
        public static async Task<PermissionStatus> GetPermissions<TPermission>(TPermission permission) where TPermission : Permissions.BasePermission, new()
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;
        }
    }
}
