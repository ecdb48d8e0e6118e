using ZalviRo.Secure.ProdData.Permissions.Exceptions;
using System;

namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// IPermissionsProvider implementation.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C3A4C9E4-4C04-48EA-A7EA-C10402126DA7")]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IPermissionsProvider))]
    public class PermissionsProvider : IPermissionsProvider
    {
        /// <summary>
        /// Returns IPermissions instance which is used to see if a user / externally authenticated user has permissions to access a specific application or the contents of a specific application.
        /// </summary>
        /// <param name="userOrExternallyAuthenticatedString">
        /// The user name or externally authenticated credentials.
        /// </param>
        /// <param name="filter">this is a filter which can be passed in to restrict the range of
        /// permissions returned by "PermissionsInfo" (i.e. to avoid heavy server round trips
        /// in some customer situations).
        /// Clients should not have to set this up typically.
        /// </param>
        /// <returns></returns>
        IPermissions IPermissionsProvider.GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter)
        {
            // The explicit interface member forwards to the static Permissions.GetPermissions with
            // the same arguments, so COM clients and managed callers reach the same lookup.
            return Permissions.GetPermissions(userOrExternallyAuthenticatedString, filter);
        }

        IPermissions IPermissionsProvider.InternalGetPermissions(string userOrExternallyAuthenticatedString, Boolean bUserIsAdmin, IGetFlatPermissionsFilter filter)
        {
            // Only this interface path passes a caller-supplied admin flag; the public static
            // GetPermissions below has no such parameter.
            return Permissions.GetPermissions(userOrExternallyAuthenticatedString, bUserIsAdmin, filter);
        }

        /// <summary>
        /// Returns IPermissions instance which is used to see if a user / externally authenticated user has permissions to access a specific application or the contents of a specific application.
        /// </summary>
        /// <param name="userOrExternallyAuthenticatedString">
        /// The user name or externally authenticated credentials.
        /// </param>
        /// <param name="filter">this is a filter which can be passed in to restrict the range of
        /// permissions returned by "PermissionsInfo" (i.e. to avoid heavy server round trips
        /// in some customer situations).
        /// Clients should not have to set this up typically.
        /// </param>
        /// <returns></returns>
        public static IPermissions GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null)
        {
            // Static entry point for managed callers that need no provider instance. A null filter
            // is passed on unchanged.
            return Permissions.GetPermissions(userOrExternallyAuthenticatedString, filter);
        }
    }

}
