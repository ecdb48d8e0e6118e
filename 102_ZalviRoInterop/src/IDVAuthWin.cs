/*
 * Declares the COM-visible contract for DVAuthWin. DVAuthWin forwards each member to
 * WindowsAuthentication, except GetUserAndDomainFromSID, which resolves a SID itself.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    /// <summary>
    /// This interface wraps Windows-specific security functionality used by the V5 Core COM components.
    /// </summary>
    [ComVisible(true)]
    public interface IDVAuthWin
    {
        [ComVisible(true)]
        int GetDirectoryType();
        [ComVisible(true)]
        string GetDomainSID();
        [ComVisible(true)]
        string GetUser();
        [ComVisible(true)]
        string[] GetAllGroups(int DirType);
        [ComVisible(true)]
        string[] GetUserGroupsWithCurrentIRC(int DirType, String User);
        /// <summary>
        /// Here the caller supplies the group collection, while GetUserGroupsWithCurrentIRC passes
        /// WindowsIdentity.GetCurrent().Groups.
        /// </summary>
        [ComVisible(true)]
        string[] GetUserGroups(int DirType, String User, System.Security.Principal.IdentityReferenceCollection irc);
        [ComVisible(true)]
        string[] GetDomainGroups(string domain, string username, string password);
        [ComVisible(true)]
        string[] GetDomainGroupUsers(string domain, string username, string password, string group);
        [ComVisible(true)]
        string[] GetLocalGroupUsers(string group);

        /// <summary>
        /// The return value is the resolved user, and domain is set from the same principal.
        /// </summary>
        [ComVisible(true)]
        string GetUserAndDomainFromSID(String sid, out String domain);
    }
}
