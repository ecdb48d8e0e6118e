/*
 * Declares a COM-visible contract for user-to-group membership within a company. Membership can be
 * read in either direction as string arrays of names or as arrays of link objects. It can be
 * changed one link at a time or through a whole array via SetUserGroups and SetGroupUsers.
 * AddUserToGroup and RemoveUserFromGroup take the group name before the user name. GetUserGroups
 * and SetUserGroups put the user name right after company.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [Guid("B59D5435-D74C-492E-947F-95B8579E672E")]
    [ComVisible(true)]    
    public interface IUsersGroupsManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);
        
        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        string[] GetUserGroups(string company, string userName);
        
        [ComVisible(true)]
        string[] GetGroupUsers(string company, string groupName);

        [ComVisible(true)]
        IZalviRoUserGroupLnk[] GetAllUserGroupLinks(string company);
        
        [ComVisible(true)]
        IZalviRoUserGroupLnk[] GetAllGroupUserLinks(string company);

        /// <summary>
        /// Argument order is group then user, which is the reverse of GetUserGroups. Both are
        /// strings, so a swapped positional COM call still compiles.
        /// </summary>
        [ComVisible(true)]
        void AddUserToGroup(string company, string groupName, string userName);

        [ComVisible(true)]
        bool RemoveUserFromGroup(string company, string groupName, string userName);

        [ComVisible(true)]
        void SetUserGroups(string company, string userName, string[] groups);

        [ComVisible(true)]
        void SetGroupUsers(string company, string groupName, string[] users);
    }
}
