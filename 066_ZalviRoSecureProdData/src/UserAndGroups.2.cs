/*
 * Holds a user name, its group names and the authentication mode, built from a Windows identity,
 * from a login resolved through IsechlpSXHelpers, or from values given directly. The Windows path
 * asks WindowsAuthentication for the groups, passing a directory type that is fetched once and
 * cached in a static field under a lock. The login path first fetches the groups for the raw
 * login, then parses the login with UserAndAuthenticationMode to set User and AuthMode.
 */
using System;
using System.Linq;
using System.Security.Principal;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData {
    public class UserAndGroups {

        public String User {
            get;
            set;
        }

        public System.String[] Groups {
            get;
            set;
        }

        /// <summary>
        /// Returns the user without the domain part (domain part format: DOMAIN\\User)
        /// </summary>
        /// <returns></returns>
        public System.String GetUserWithoutDomain() {
            string[] splitValues = User.Split('\\');
            return splitValues.Length == 1 ? User : splitValues[1];
        }

        public UserAndAuthenticationMode.AuthMode AuthMode {
            get;
            set;
        }

        /// <summary>
        /// Shared by every instance; null means the directory type has not been fetched yet.
        /// </summary>
        private static WindowsAuthentication.DirectoryType? _authWinDirectoryType = null;
        private static object _lockObj = new object();
        public static WindowsAuthentication.DirectoryType AuthWinDirectoryType {
            get {
                // The lock lets only one thread perform the first fetch when several read at once;
                // later reads still take the lock but return the cached value.
                lock(_lockObj) {
                    if(_authWinDirectoryType == null) {
                        _authWinDirectoryType = ((WindowsAuthentication.DirectoryType)WindowsAuthentication.GetDirectoryType());
                    }
                    return (WindowsAuthentication.DirectoryType)_authWinDirectoryType;
                }
            }
        }

        public UserAndGroups() {
        }

        /// <summary>
        /// Generates the new representation of a Windows user (and groups)
        /// </summary>
        /// <param name="windowsIdentity"></param>
        public UserAndGroups(WindowsIdentity windowsIdentity) {
            User = windowsIdentity.Name;
            string[] splitValues = User.Split('\\');
            string userWithoutDomain = splitValues.Length == 1 ? User : splitValues[1];
            IdentityReferenceCollection identityReferences = windowsIdentity.Groups;

            Groups = WindowsAuthentication.GetUserGroups((int)AuthWinDirectoryType, User, identityReferences);
            AuthMode = UserAndAuthenticationMode.AuthMode.WINDOWS;
        }


        /// <summary>
        /// Constructor del UserAndGroups.
        /// </summary>
        /// <param name="userName">Login del usuario.</param>
        public UserAndGroups(String userName, Boolean throwIfNoGroupForUser = true, IsechlpSXHelpers hlp = null) {

            // Without an injected helper a sechlpSXHelpers is created, which reaches the COM
            // security library; passing one in replaces that lookup.
            if(hlp == null) {
                hlp = new ZalviRo.Secure.ProdData.sechlpSXHelpers();
            }

            // The helper returns object; any result that is not a String[] becomes null through as
            // and is handled as no groups.
            String[] groups = hlp.GetUserGroups(userName) as String[];
            // By default a missing group list throws; with throwIfNoGroupForUser false the user
            // gets an empty array instead.
            if(groups == null) {
                if(throwIfNoGroupForUser) {
                    throw new Exception("No group found for user [" + userName + "].");
                } else {
                    groups = new String[] { };
                }
            }

            Groups = groups;
            // The group lookup above used the raw userName, while User and AuthMode are taken from
            // the parsed result.
            UserAndAuthenticationMode userAndAuthMode = UserAndAuthenticationMode.FromString(userName, true);
            User = userAndAuthMode.User;
            AuthMode = userAndAuthMode.AuthenticationMode;
        }

        /// <summary>
        /// Constructor del UserAndGroups.
        /// </summary>
        /// <param name="userName">Login del usuario.</param>
        public UserAndGroups(String userName, String[] groups, UserAndAuthenticationMode.AuthMode authMode) {
            // Stores the arguments as given; the groups array is not copied, so later changes to
            // it show through Groups.
            User = userName;
            Groups = groups;
            AuthMode = authMode;
        }

        /// <summary>
        /// Copies the group names into a new array so the clone's list can change independently;
        /// Groups must be non-null or Select throws.
        /// </summary>
        public Object Clone() {
            UserAndGroups ret = new UserAndGroups();
            ret.User = User;

            ret.Groups = Groups.Select(delegate (string data) {
                return data;
            }).ToArray();

            ret.AuthMode = AuthMode;

            return ret;
        }


        public override string ToString() {

            string user = User ?? "<null>";

            if(Groups != null) {
                user += $" ({Groups.Length} groups)";
            }

            return user;
        }

    }

}
