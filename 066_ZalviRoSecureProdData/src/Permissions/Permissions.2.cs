using ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching;
using ZalviRo.Secure.UserManagement;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// Exposed to JS
    /// </summary>
    public class Permissions : PermissionsImpl
    {
        /// <summary>
        /// Exposed to JS
        /// </summary>
        public static Permissions GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null)
        {
            return new Permissions(userOrExternallyAuthenticatedString, filter);
        }

        /// <summary>
        /// Not exposed to JS (uses ZalviRo.Secure.UserManagement.IUserAndAuthenticationMode)
        /// </summary>
        internal static Permissions GetPermissions(string userOrExternallyAuthenticatedString, bool userIsAdmin, IGetFlatPermissionsFilter filter = null)
        {
            return new Permissions(userOrExternallyAuthenticatedString, userIsAdmin, filter, null);
        }

        /// <summary>
        /// Using a Cache is optimal for just one ZalviRo DisplayServer process, a scenario where limited Users and Groups ave to be served and
        /// limited constant Objects have to be retrieved (especially not SharedFolders).
        /// Cache capacity derived of measuremens done with the said production example: 
        /// On one-million rule-object capacity: Users - 20; Groups - 40
        /// </summary>
        private FlatPermissionAccessCache flatPermissionsCache = new FlatPermissionAccessCache();

        public Permissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
            : base(userOrExternallyAuthenticatedString, null, filter, isechlpSXHelpers)
        { }

        internal Permissions(string userOrExternallyAuthenticatedString, bool? isAdmin, IGetFlatPermissionsFilter filter, IsechlpSXHelpers isechlpSXHelpers)
            : base(userOrExternallyAuthenticatedString, isAdmin, filter, isechlpSXHelpers)
        { }

        /// <summary>
        /// Answers come from the per-instance cache when the same permission, user, groups and menu
        /// were asked before; otherwise the base evaluation runs and its result, including the
        /// denying rule, is stored.
        /// </summary>
        protected override FlatAccess InternalGetFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser,
            string[] involvedGroups, string involvedMenu, out IFlatPermissionInfo ruleWhichHasDeniedAccess,
            FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            // A null group list means "the groups of this instance's user", so callers can pass
            // null to check the current user.
            if (involvedGroups == null)
            {
                involvedGroups = this.Groups;
            }

            // The user string may carry an authentication mode; only the bare user name is kept so
            // the cache key and rule matching use the same form for both spellings.
            if (involvedUser != null)
            {
                UserAndAuthenticationMode userAndAuthenticationMode = UserAndAuthenticationMode.FromString(involvedUser, true);
                involvedUser = userAndAuthenticationMode.User;
            }

            FlatPermissionUserGroups key = new FlatPermissionUserGroups()
            {
                FlatPermission = requestedPermission,
                InvolvedUser = involvedUser,
                InvolvedGroups = involvedGroups,
                InvolvedMenu = involvedMenu
            };

            // desiredAccess and defaultAccess are not part of the key, so only calls that use
            // their default values read from or add to the cache.
            FlatAccess flatAccess;
            bool useCache = desiredAccess == FlatAccess.Zero && defaultAccess == FlatAccess.Denied;
            FlatPermissionAccessData cacheItem = useCache ? flatPermissionsCache.Lookup(key) : null;
            if (cacheItem != null)
            {
                ruleWhichHasDeniedAccess = cacheItem.RuleWhichHasDeniedAccess;
                flatAccess = cacheItem.FlatAccess;
            }
            else
            {
                flatAccess = base.InternalGetFlatPermissionAccess(requestedPermission, involvedUser,
                    involvedGroups, involvedMenu, out ruleWhichHasDeniedAccess,
                    desiredAccess, defaultAccess);
                cacheItem = new FlatPermissionAccessData() { FlatAccess = flatAccess, RuleWhichHasDeniedAccess = ruleWhichHasDeniedAccess };
                // Entries are stored with no expiry here, so rule changes made after a lookup are
                // not seen through this instance's cache.
                if (useCache)
                {
                    flatPermissionsCache[key] = cacheItem;
                }
            }
            return flatAccess;
        }
    }
}
