/*
 * Declares a WCF service contract for a company's users, their data source logins and related
 * reports. Users are named by a string. Several reports return name arrays, while
 * GetUsersDescriptions returns ZalviRoUserExt records that include each user's groups in one
 * reply. Data source logins are keyed by company, user and data source.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface IUsers
    {
        [OperationContract]
        ZalviRoUser_wcf[] GetUsers(string company);

        /// <summary>
        /// ZalviRoUser_wcf is a struct, so GetUser never returns null. UserExists answers
        /// presence.
        /// </summary>
        [OperationContract]
        ZalviRoUser_wcf GetUser(string company, string user);

        [OperationContract]
        bool UserExists(string company, string user);

        [OperationContract]
        bool IsUserAdmin(string company, string user);

        /// <summary>
        /// RestoreUser takes the same seven arguments in the same order, so the two calls share one
        /// shape.
        /// </summary>
        [OperationContract]
        void AddNewUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder);

        [OperationContract]
        void RestoreUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder);

        /// <summary>
        /// zalviroUser also carries UserName and UserCompany, so the user is named twice, and
        /// nothing in the contract keeps them equal to company and user.
        /// </summary>
        [OperationContract]
        void UpdateUser(string company, string user, ZalviRoUser_wcf zalviroUser);

        [OperationContract]
        bool RemoveUser(string company, string user);

        //users log identification data source login

        [OperationContract]
        void SetUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd);

        [OperationContract]
        void RestoreUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd);

        [OperationContract]
        CnDDSLogin_wcf[] GetUserDataSourceLogins(string company, string user);

        [OperationContract]
        CnDDSLogin_wcf[] GetUsersDataSourceLogins(string company);

        [OperationContract]
        CnDDSLogin_wcf GetUserDataSourceLogin(string company, string user, string datasource);

        [OperationContract]
        bool UserDataSourceLoginExists(string company, string user, string datasource);

        [OperationContract]
        bool RemoveUserLoginDataSource(string company, string user, string datasource);

        [OperationContract]
        void SetUserLogins(string company, string user, CnDDSLogin_wcf[] dsLogins);

        [OperationContract]
        string[] GetWindowsUserGroups(string company, string user);

        /// <summary>
        /// Returns one string, where GetWindowsUserGroups returns an array.
        /// </summary>
        [OperationContract]
        string GetWindowsUserSecureGroups(string company, string user);

        [OperationContract]
        int GetNumberOfDeclaredConnectUsers(string company);

        [OperationContract]
        string[] GetUsersWithNoPassForReachableDataSource(string company);

        [OperationContract]
        string[] GetUsersNotInGroup(string company);

        [OperationContract]
        string[] ListUserAndGroup(string company);

        /// <summary>
        /// The type is fully qualified because only System.ServiceModel is imported here. On the
        /// wire a List&lt;T&gt; has the same collection contract as an array.
        /// </summary>
        [OperationContract]
        System.Collections.Generic.List<ZalviRoUserExt> GetUsersDescriptions(string company);
    }  
}
