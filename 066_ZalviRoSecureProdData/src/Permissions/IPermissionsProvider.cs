/*
 * Produces the IPermissions for a user or externally authenticated string, optionally narrowed by
 * a flat-permission filter; InternalGetPermissions also takes the admin flag from its caller.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Secure.ProdData.Permissions;

namespace ZalviRo.Secure.ProdData.Permissions {
    [GuidAttribute("7BCF04CF-CD78-41EB-903D-749BDDC00A7B")]
    [ComVisible(true)]
    public interface IPermissionsProvider {
        IPermissions GetPermissions(String userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null);

        IPermissions InternalGetPermissions(String userOrExternallyAuthenticatedString, Boolean bUserIsAdmin, IGetFlatPermissionsFilter filter = null);
    }

}
