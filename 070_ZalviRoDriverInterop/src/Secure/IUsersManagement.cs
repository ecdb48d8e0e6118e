/*
 * Declares a COM-visible contract for user accounts within a company and their per-data-source
 * logins. Users are created, updated, restored and removed by name with a last name, password and
 * three bool flags. Logins are keyed by user and data source name and carry their own login and
 * password strings. Further members return a user's Windows groups, a count, and lists of names
 * for a company.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("2BF88F2F-BC22-4278-8B78-1986F6F0A2FE")]
    public interface IUsersManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        IZalviRoUser[] GetUsers(string company);

        [ComVisible(true)]
        IZalviRoUser GetUser(string company, string user);

        [ComVisible(true)]
        bool UserExists(string company, string user);

        [ComVisible(true)]
        bool IsUserAdmin(string company, string user);

        /// <summary>
        /// AddNewUser and RestoreUser share one parameter order, and UpdateUser inserts newUser
        /// after user. The three trailing bools cross COM as VARIANT_BOOL and are told apart only
        /// by position, so bActive, bCal and bWebBuilder must stay in this order for every caller.
        /// </summary>
        [ComVisible(true)]
        void AddNewUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder);

        [ComVisible(true)]
        void UpdateUser(string company, string user, string newUser, string LastName, string password, bool bActive, bool bCal, bool bWebBuilder);

        [ComVisible(true)]
        bool RemoveUser(string company, string user);

        [ComVisible(true)]
        void RestoreUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder);

        /// <summary>
        /// Set and Restore for a data source login take the same five arguments in the same order:
        /// company, user, datasource, dsLogin, dsPwd.
        /// </summary>
        [ComVisible(true)]
        void SetUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd);

        [ComVisible(true)]
        ICnDDSLogin[] GetUserDataSourceLogins(string company, string user);

        [ComVisible(true)]
        ICnDDSLogin[] GetUsersDataSourceLogins(string company);
        
        [ComVisible(true)]
        ICnDDSLogin GetUserDataSourceLogin(string company, string user, string datasource);
        
        [ComVisible(true)]
        bool UserDataSourceLoginExists(string company, string user, string datasource);

        [ComVisible(true)]
        bool RemoveUserLoginDataSource(string company, string user, string datasource);

        [ComVisible(true)]
        void SetUserLogins(string company, string user, ICnDDSLogin[] dsLogins);

        [ComVisible(true)]
        void RestoreUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd);

        /// <summary>
        /// Given the same company and user arguments, GetWindowsUserGroups returns a string array
        /// while GetWindowsUserSecureGroups returns a single string.
        /// </summary>
        [ComVisible(true)]
        string[] GetWindowsUserGroups(string company, string user);
        
        [ComVisible(true)]
        string GetWindowsUserSecureGroups(string company, string user);

        [ComVisible(true)]
        int GetNumberOfDeclaredConnectUsers(string company);

        [ComVisible(true)]
        string[] GetUsersWithNoPassForReachableDataSource(string company);

        [ComVisible(true)]
        string[] GetUsersNotInGroup(string company);

        [ComVisible(true)]
        string[] ListUserAndGroup(string company);
    }
}
