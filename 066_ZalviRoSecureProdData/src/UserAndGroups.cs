/*
 * Holds a user name, the user's groups and the way the user authenticated. It can be built in
 * three ways: from a Windows identity, with groups read through a static cache; from a user name
 * string, with groups fetched through the helper; or from values given directly. The Windows
 * directory type is queried once per process under a lock and then reused. Clone copies the group
 * array, so the copy's array can be changed separately.
 */
using System;
using System.Linq;
using System.Security.Principal;
using ZalviRo.Secure.ProdData.Caching;

namespace ZalviRo.Secure.ProdData
{
    public class UserAndGroups
    {
        public string User
        {
            get; set;
        }

        public string[] Groups
        {
            get; set;
        }

        
        /// <summary>
        /// Static, so it is shared by every instance and thread.
        /// </summary>
        private static WindowsGroupsCache _windowsGroupsCache = new WindowsGroupsCache();
        /// <summary>
        /// Guards the one-time directory type lookup below.
        /// </summary>
        private static object _lockObj = new object();
        
        /// <summary>
        /// User without domain.
        /// </summary>
        public string GetUserWithoutDomain()
        {
            string[] parts = User.Split('\\');
            string userWithoutDomain;
            if (parts.Length == 1)
            {
                userWithoutDomain = User;
            }
            else
            {
                userWithoutDomain = parts[1];
            }

            return userWithoutDomain;
        }

        public UserManagement.UserAndAuthenticationMode.AuthMode AuthMode{ get; set; }
        
        private static Nullable<UserManagement.WindowsAuthentication.DirectoryType> _authWinDirectoryType;
        public static UserManagement.WindowsAuthentication.DirectoryType AuthWinDirectoryType
        {
            get
            {
                // The lock makes GetDirectoryType run at most once even when several threads read
                // this at the same moment. Later reads return the stored value.
                lock (_lockObj)
                {
                    if (!_authWinDirectoryType.HasValue)
                    {
                        _authWinDirectoryType = (UserManagement.WindowsAuthentication.DirectoryType) UserManagement.WindowsAuthentication.GetDirectoryType();
                    }
                    return (UserManagement.WindowsAuthentication.DirectoryType)_authWinDirectoryType;
                }
            }
        }
        
        public UserAndGroups()
        {
        }

        public UserAndGroups(WindowsIdentity windowsIdentity)
        {
            // User keeps the identity's name as given, domain included.
            User = windowsIdentity.Name;

            // Reading AuthWinDirectoryType here can trigger the one-time directory lookup.
            Groups = _windowsGroupsCache.GetOrQueryUserGroups(User, windowsIdentity, AuthWinDirectoryType);
            AuthMode = UserManagement.UserAndAuthenticationMode.AuthMode.NT;
        }

        public UserAndGroups(string userName, bool throwIfNoGroupForUser = true, IsechlpSXHelpers hlp = null)
        {
            if (hlp == null) 
            {
                hlp = new ZalviRo.Secure.ProdData.sechlpSXHelpers();
            }
            // Groups are fetched with the raw userName, before it is parsed into User below.
            object obj = hlp.GetUserGroups(userName);
            string[] userGroups = obj as string[];
            // Any result that is not a string array counts as no groups. That either throws or,
            // when throwIfNoGroupForUser is false, falls back to an empty array.
            if (userGroups == null)
            {
                if (throwIfNoGroupForUser)
                {
                    throw new Exception("No group found for user [" + userName + "].");
                }
                userGroups = new string[0];

            }

            Groups = userGroups;

            UserManagement.UserAndAuthenticationMode userAndAuthenticationMode  = UserManagement.UserAndAuthenticationMode.FromString(userName, true);

            User = userAndAuthenticationMode.User;
            AuthMode = userAndAuthenticationMode.AuthenticationMode;

        }

        public UserAndGroups(string userName, string[] groups, UserManagement.UserAndAuthenticationMode.AuthMode authMode)
        {
            User = userName;
            Groups = groups;
            AuthMode = authMode;
        }

        public object Clone()
        {
            // Builds a new array of the same group strings. A null Groups makes Select throw.
            return new UserAndGroups { User = User, Groups = this.Groups.Select((data) => { return data; }).ToArray(), AuthMode = AuthMode };
        }

        public override string ToString()
        {
            // Gives, for example, "user1 (3 groups)". A null user shows as "<null>", and null
            // groups leave out the count.
            string strValue = User ?? "<null>";
            if (Groups != null)
            {
                strValue += " (" + Groups.Length + " groups)";
            }
            
            return strValue;
        }

    }
}
