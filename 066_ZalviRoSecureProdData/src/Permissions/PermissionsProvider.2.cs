/*
 * Exposes Permissions creation through a COM class with a fixed GUID. The two explicit interface
 * methods and the static GetPermissions all delegate to the static factories on Permissions, so
 * each call builds a new Permissions object. The internal variant also passes whether the user is
 * an administrator.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPermissionsProvider))]
    [Guid("C3A4C9E4-4C04-48EA-A7EA-C10402126DA7")]
    public class PermissionsProvider : IPermissionsProvider
    {
        IPermissions IPermissionsProvider.GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter)
        {
            return Permissions.GetPermissions(userOrExternallyAuthenticatedString, filter);
        }

        IPermissions IPermissionsProvider.InternalGetPermissions(string userOrExternallyAuthenticatedString, bool bUserIsAdmin, IGetFlatPermissionsFilter filter)
        {
            return Permissions.GetPermissions(userOrExternallyAuthenticatedString, bUserIsAdmin, filter);
        }

        public static IPermissions GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null)
        {
            return Permissions.GetPermissions(userOrExternallyAuthenticatedString, filter);
        }
    }
}
