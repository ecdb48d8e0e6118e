using System;
using System.Runtime.InteropServices;
using ZalviRo.Secure.ProdData.Properties;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// Read-only interface which represents a set of rights granted to a user and the groups she/he may
    /// belong to.
    /// </summary>
    [GuidAttribute("78A62F89-8288-4AEE-BBDF-569887FF507B")]
    [ComVisible(true)]
    public interface IPermissions : IProperties {

        /// <summary>
        /// The groups the user belongs to.
        /// </summary>
        String[] Groups {
            get;
        }

        /// <summary>
        /// The menu aliases the user can access.
        /// </summary>
        String[] MenuAliases {
            get;
        }

        /// <summary>
        /// Whether this user is Administrator or not. An administrator gets all the rights.
        /// </summary>
        Boolean IsAdmin {
            get;
        }

        /// <summary>
        /// Validates whether the current user and its groups can access a particular application functionality (a flat
        /// permission).
        /// </summary>
        /// <param name="requestedPermission">The functionality. This is a SECURITY permission of a flat type like
        /// those declared in the ApplicationPermissions enum.</param>
        /// <param name="involvedUser">Newly informed current user requesting the permission.</param>
        /// <param name="involvedGroups">Newly informed groups the user belongs to.</param>
        void RequestApplicationPermissionAccess(ApplicationPermissions requestedPermission, String involvedUser, String[] involvedGroups, Rights defaultAccess = Rights.Zero);

        void RequestObjectPermissionAccess(ObjectType objectType, Rights desiredAccess, String involvedUser, String[] involvedGroups, String involvedMenu = null, Rights defaultAccess = Rights.Zero);
        void RequestObjectPermissionAccess(ISecuredObject obj, Rights desiredAccess, String involvedUser, String[] involvedGroups, String involvedMenu = null, Rights defaultAccess = Rights.Zero);
        /// <summary>
        /// defaultAccess defaults to Zero here, whereas the flat-permission methods default to
        /// FlatAccess.Denied.
        /// </summary>
        Rights GetApplicationPermissionAccess(ApplicationPermissions requestedPermission, String involvedUser, String[] involvedGroups, Rights defaultAccess = Rights.Zero);
        Rights GetObjectPermissionAccess(ObjectType objectType, String involvedUser, String[] involvedGroups, String involvedMenu= null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
        Rights GetObjectPermissionAccess(ISecuredObject obj, String involvedUser, String[] involvedGroups, String involvedMenu= null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        /// <summary>
        /// Unlike the Get variant, the Request methods return nothing.
        /// </summary>
        void RequestFlatPermissionAccess(FlatPermissions requestedPermission, String involvedUser, String[] involvedGroups, FlatAccess defaultAccess = FlatAccess.Denied);

        /// <summary>
        /// When no rule matches, the default result is Denied rather than Zero.
        /// </summary>
        FlatAccess GetFlatPermissionAccess(FlatPermissions requestedPermission, String involvedUser, String[] involvedGroups, FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied);

        FlatPermissions[] GetDefinedFlatPermissions();

        IFlatPermissionInfo[] GetFlatPermissionsInfo(FlatPermissions permission);

        ApplicationPermissions[] GetApplicationPermissions();
    }
}
