using System.ServiceModel;


using ZalviRo.Secure.UserManagement;

using ZalviRo.RENRINO.Project;
using ZalviRo.LEO;
using ZalviRo.DataFormat.Converters;
using ZalviRo.DataFormat;


namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    /// Method and parameter names form the wire contract, so renaming them breaks existing clients.
    /// </summary>
    [ServiceContract]
    public interface IUsersGroups
    {

        [OperationContract]
        string[] GetUserGroups(string company, string userName);

        [OperationContract]
        string[] GetGroupUsers(string company, string groupName);

        [OperationContract]
        ZalviRoUserGroupLnk_wcf[] GetAllUserGroupLinks(string company);

        [OperationContract]
        void AddUserToGroup(string company, string groupName, string userName);

        [OperationContract]
        bool RemoveUserFromGroup(string company, string groupName, string userName);

        [OperationContract]
        void SetUserGroups(string company, string user, string[] groups);

        [OperationContract]
        void SetGroupUsers(string company, string groupname, string[] users);

    } // end IUsersGroups


    /// <summary>
    /// Each member is a single bit, so members combine with bitwise OR. ExportSecureDbAll is
    /// 0xFFFF, which sets bits 0 to 15, so it also covers any flag added up to 1 &lt;&lt; 15 but
    /// none from 1 &lt;&lt; 16 on.
    /// </summary>
    public enum UpdateFlags
    {
        ///<summary><para>This flag will update the Secure DataDomainPath.xml.</para></summary>
        ExportSecureDbDataDomainPathsFile = 1 << 0,

        ///<summary><para>This flag will update the Secure DDI.xml.</para></summary>
        ExportSecureDbDdiFile = 1 << 1,

        ///<summary><para>This flag will update the Secure Passwords.xml.</para></summary>
        ExportSecureDbPasswordsFile = 1 << 2,

        ///<summary><para>This flag will update the Secure UserDomainLinks.xml.</para></summary>
        ExportSecureDbUserDomainLinksFile = 1 << 3,

        ///<summary><para>This flag will update the Secure UserDomains.xml.</para></summary>
        ExportSecureDbUserDomainsFile = 1 << 4,

        ///<summary><para>This flag will update the Secure Users.xml.</para></summary>
        ExportSecureDbUsersFile = 1 << 5,

        ExportSecureDbMenusFile = 1 << 6,

        ExportSecureDbMenuLinksFile = 1 << 7,

        ExportSecureDbModelParamFile = 1 << 8,

        ExportSecureDbModelParamValuesFile = 1 << 9,
        ///<summary><para>This flag will update all of the Secure .xml files.</para></summary>
        ExportSecureDbAll = 0xFFFF

    } // end UpdateFlags
    /// <summary>
    /// Numbering starts at 1, so a default value of 0 names no table.
    /// </summary>
    public enum _DBSecureTable
    {
        DataDomainPath = 1,
        /// <summary>
        /// Later members count up from here, DDI being 2 and RightGroupValues 14. Inserting a
        /// member shifts every number after it.
        /// </summary>
        DDI,
        Passwords,
        UserDomainLinks,
        UserDomains,
        Users,

        Menus,
        MenuLinks,
        ModelParam,

        ModelParamUserValues,
        ModelParamGroupValues,

        Rights,
        RightUserValues,
        RightGroupValues
    } // end _DBSecureTable


} // end namespace ZalviRo.Driver.WCF.Secure
