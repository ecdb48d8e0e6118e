using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

using ZalviRo.Windows.Security;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Interop
{
    /// <summary>
    /// This class wraps Windows-specific security functionality used by the V5 Core COM components.
    /// The functionality is already exposed in the .NET Security Sub-libraries.
    /// </summary>
    [ComVisible(true)]
    [Guid("A297C5F1-5652-439e-AD54-663807289D45")]
    public class DVAuthWin : IDVAuthWin
    {
        /// <summary>
        /// The DirectoryType enum duplicates the .NET Runtime underlying enum.
        /// </summary>
        public enum DirectoryType { LDAP = 1, WinNT = 2 };

        /// <summary>
        /// GetDirectoryType
        /// </summary>
        /// <returns>The Directory type being used, see: http://msdn.microsoft.com/en-us/library/aa772246(v=vs.85).aspx</returns>
        [ComVisible(true)]
        public int GetDirectoryType()
        {
            // The value is an int for COM callers; it is meant to be compared with the
            // DirectoryType values LDAP = 1 and WinNT = 2.
            return WindowsAuthentication.GetDirectoryType();
        }

        /// <summary>
        /// Returns the value of the computer's current local SID.
        /// </summary>
        /// <returns>The domain SID value.</returns>
        [ComVisible(true)]
        public String GetDomainSID()
        {
            // The summary speaks of the local SID and the return tag of the domain SID; this line
            // only passes on whatever WindowsAuthentication returns.
            return WindowsAuthentication.GetDomainSID();
        }
        /// <summary>
        /// Returns the account name of the current CLR user from WindowsIdentity.GetCurrent().
        /// </summary>
        /// <returns>User name including domain for specify user.</returns>
        [ComVisible(true)]
        public string GetUser()
        {
            // Plain pass-through, so the value reflects the identity of the calling thread at the
            // moment of the call, including any impersonation in effect.
            return WindowsAuthentication.GetUser();
        }

            /// <summary>
        /// Retrieves a listing of all the groups defined for the directory type.
        /// </summary>
        /// <param name="DirType">The directory type.</param>
        /// <returns>An array of group names or null if the call failed.</returns>
        [ComVisible(true)]
        public String[] GetAllGroups(int DirType)
        {
            // The DirType int goes through unchanged; pass one of the DirectoryType values.
            return WindowsAuthentication.GetAllGroups(DirType);
        }
        /// <summary>
        /// Retrieves a listing of the groups that the user is defined within.
        /// </summary>
        /// <param name="DirType">The directory type.</param>
        /// <param name="User"> The User name</param>
        /// <returns>An array of group names, empty array if none, or null if the call failed.</returns>
        [ComVisible(true)]
        public String[] GetUserGroupsWithCurrentIRC(int DirType,String User)
        {
            // The group list comes from WindowsIdentity.GetCurrent(), which is the process or
            // thread identity and not the named User. If impersonation is active, those groups are
            // used instead.
            return WindowsAuthentication.GetUserGroups(DirType, User, WindowsIdentity.GetCurrent().Groups);
        }

        /// <summary>
        /// Get the user Groups from IdentityReferenceCollection.
        /// </summary>
        /// <param name="DirType">The directory type, see: http://msdn.microsoft.com/en-us/library/aa772246(v=vs.85).aspx</param>
        /// <param name="User"> The User name</param>
        /// <param name="irc">The IdentityReferenceCollection.</param>
        /// <returns>An string arry of Users, empty Array if none has found </returns>
        [ComVisible(true)]
        public String[] GetUserGroups(int DirType, String User, IdentityReferenceCollection irc)
        {
            // COM callers must supply an IdentityReferenceCollection themselves;
            // GetUserGroupsWithCurrentIRC exists so they can avoid building one.
            return WindowsAuthentication.GetUserGroups(DirType, User, irc);
        }

        /// <summary>
        /// Retrieves a listing of the groups that the user is defined within.
        /// </summary>
        /// <param name="domain">The domain </param>
        /// <param name="username"> The User name</param>
        /// <param name="password">The User password.</param>
        /// <returns>An array of group names, empty array if none, or null if the call failed.</returns>
        [ComVisible(true)]
        public string[] GetDomainGroups(string domain, string username, string password)
        {
            // The credentials go through as plain strings, and this wrapper does not clear them
            // afterward.
            return WindowsAuthentication.GetDomainGroups(domain, username, password);
        }

        /// <summary>
        /// Returns a list of users within the specified ADsPath.
        /// </summary>
        /// <param name="domain">The domain </param>
        /// <param name="username"> The User name</param>
        /// <param name="password">The User password.</param>
        /// <param name="group">The Specified AdsPath</param>
        /// <returns>Domain Group Users string arr.</returns>
        [ComVisible(true)]
        public String[] GetDomainGroupUsers(String domain, String username, String password, String group)
        {
            // The group argument is an ADsPath and not a plain group name.
            return WindowsAuthentication.GetDomainGroupUsers(domain, username, password, group);
        }

        /// <summary>
        /// Returns a list of users within the specified ADsPath.
        /// </summary>
        /// <param name="group">The Specified AdsPath</param>
        /// <returns>Domain Group Users string arr.</returns>
        [ComVisible(true)]
        public string[] GetLocalGroupUsers(string group)
        {
            // The group argument is an ADsPath, the same as in GetDomainGroupUsers.
            return WindowsAuthentication.GetLocalGroupUsers(group);
        }



        /// <summary>
        /// This method provides COM access to the Security.SecurityIdentifier GetPrincipal method.
        /// </summary>
        /// <param name="sidString">The SID string to translate.</param>
        /// <param name="domain">The domain of the principal.</param>
        /// <returns>The user extracted from the SID string.</returns>
        [ComVisible(true)]
        public String GetUserAndDomainFromSID(String sidString, out String domain)
        {
            // The using block disposes the SID wrapper even if GetPrincipal throws. In that case
            // domain is not set, and the caller gets the exception.
            using (ZalviRo.Windows.Security.SecurityIdentifier sid = new ZalviRo.Windows.Security.SecurityIdentifier(sidString))
            {
                SecurityPrincipal principal = sid.GetPrincipal();
                // The out parameter must be assigned before returning, so domain is filled in
                // before the user name comes back.
                domain = principal.Domain;
                return principal.User;
            }
        }
    }
}
