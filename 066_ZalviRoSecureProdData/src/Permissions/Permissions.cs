/*
 * Puts a per-instance cache in front of the flat-permission lookup inherited from PermissionsImpl.
 * Each lookup first fills in the instance's own groups when none are given, and normalises a
 * non-null involved user through UserAndAuthenticationMode. Only calls that use the default
 * desired and default access values are cached, keyed by permission, user, groups and menu. A
 * cache hit returns the stored access together with the rule that denied it. A miss asks the base
 * class and stores both. The factory methods and constructors differ only in whether an admin flag
 * is passed in or left null.
 */
using ZalviRo.Secure.ProdData.Permissions.InfraStructure;
using ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData.Permissions
{
    public class Permissions : PermissionsImpl, ITasksPermissions, ISharedFoldersPermissions
    {
        /// <summary>
        /// "new" hides the base class's static factory so that this type returns Permissions. The
        /// admin flag is left null here.
        /// </summary>
        public static new Permissions GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null)
        {
            return new Permissions(userOrExternallyAuthenticatedString, filter);
        }


        internal static Permissions GetPermissions(string userOrExternallyAuthenticatedString, bool userIsAdmin, IGetFlatPermissionsFilter filter = null)
        {
            return new Permissions(userOrExternallyAuthenticatedString, userIsAdmin, filter, null);
        }
        /// <summary>
        /// Owned by one Permissions object, so cached results live as long as that object and are
        /// not shared with other instances.
        /// </summary>
        FlatPermissionAccessCache flatPermissionsCache = new FlatPermissionAccessCache();


        public Permissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
            : base(userOrExternallyAuthenticatedString, null, filter, isechlpSXHelpers)
        {
        }

        internal Permissions(string userOrExternallyAuthenticatedString, bool? isAdmin, IGetFlatPermissionsFilter filter, IsechlpSXHelpers isechlpSXHelpers)
            : base(userOrExternallyAuthenticatedString, isAdmin, filter, isechlpSXHelpers)
        {
        }

        protected override FlatAccess InternalGetFlatPermissionAccess(
            FlatPermissions requestedPermission 
            , string involvedUser
            , string[] involvedGroups
            , string involvedMenu
            , out IFlatPermissionInfo ruleWhichHasDeniedAccess
            , FlatAccess desiredAccess = FlatAccess.Zero
            , FlatAccess defaultAccess = FlatAccess.Denied
            )
        {
            // Both adjustments happen before the key is built, so the key holds the groups and
            // user that are actually passed to the base lookup.
            if (involvedGroups == null)
            {
                involvedGroups = this.Groups;
            }
            if (involvedUser != null)
            {
                // Only a non-null user is parsed. A null user stays null and is passed on
                // unchanged.
                involvedUser = UserAndAuthenticationMode.FromString(involvedUser, true).User;
            }

            // The key leaves out desiredAccess and defaultAccess, so only calls with the default
            // values of those go through the cache.
            if (desiredAccess != FlatAccess.Zero || defaultAccess != FlatAccess.Denied)
            {
                return base.InternalGetFlatPermissionAccess(requestedPermission , involvedUser, involvedGroups, involvedMenu, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
            }
            FlatPermissionUserGroups key = new FlatPermissionUserGroups { FlatPermission = requestedPermission, InvolvedUser = involvedUser, InvolvedGroups = involvedGroups, InvolvedMenu = involvedMenu };

            FlatPermissionAccessData cacheData = flatPermissionsCache.Lookup(key);

            FlatAccess result;
            if (cacheData != null)
            {
                // A hit restores the denying rule as well, so the out parameter is set just as it
                // would be on a miss.
                ruleWhichHasDeniedAccess = cacheData.RuleWhichHasDeniedAccess;
                result = cacheData.FlatAccess;
            }
            else
            {
                // Any result is stored, denied ones included, along with the rule that denied it.
                // Repeated identical checks then skip the base lookup.
                result = base.InternalGetFlatPermissionAccess(requestedPermission , involvedUser, involvedGroups, involvedMenu, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
                cacheData = new FlatPermissionAccessData { FlatAccess = result, RuleWhichHasDeniedAccess = ruleWhichHasDeniedAccess };
                flatPermissionsCache[key] = cacheData;
            }

            return result;
        }
    }
}
