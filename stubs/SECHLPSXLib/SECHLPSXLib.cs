// Stand-in for the security server of the native engine (SECHLPSXLib COM classes, absent here).
// Plain: it reads what the security database (CnDBAI) holds, through the Driver service's EF
// context, and keeps what it is given (authorized-user data, session groups) for as long as the
// process lives, like the server does for the instances it hands out.
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Driver.WCF;

namespace SECHLPSXLib
{
    public interface ID7GetSecureUserModelParametersValues
    {
        void GetParameters(string User, string ModelFile, out object Names, out object Values);
    }

    public interface ID7GetSecureUserMenuItems
    {
        object GetSecureUserMenuItemsEx(string user, string[] groups, string menuPath, string menuDescription, int type);
    }

    public interface ICnDOAuth2AuthorizedUserProperties
    {
        void SetData(string key, object data);
        object GetData(string key);
    }

    /// <summary>
    /// A query or report item of a menu (066's Menu only tests for it).
    /// </summary>
    public interface ID7MenuQueryItemData
    {
    }

    /// <summary>
    /// The OData publishing tools the server calls (061's D7ODataSchemaTools implements them).
    /// </summary>
    public interface ID7ODataSchemaTools
    {
        string UpdateODataDatabase(string UID, object userGroupsStringArray, string PWD, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath);
        bool IsRENRINOProjectODataEnabled(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath);
        bool IsRENRINOQueryODataEnabled(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath, string QueryName);
        string GetRENRINOProjectODataDocument(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath, bool metadata, string scheme, string Host, int Port);
        D7ProjectItemODataInfoXO GetRENRINOProjectItemODataInfo(string UID, object userGroupsStringArray, string PWD, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath,
                                                               int ItemType, string ItemName, string scheme, string Host, int Port);
        D7ProjectItemODataInfoXO GetRENRINOProjectODataInfo(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath,
                                                           string scheme, string Host, int Port);
    }

    /// <summary>
    /// What the OData tools answer about a project or one of its items (read only for the caller).
    /// </summary>
    public interface ID7ProjectItemODataInfo
    {
        int CacheDelay { get; }
        int CacheDelayUnit { get; }
        int CacheMode { get; }
        bool Enabled { get; }
        bool GlobalCache { get; }
        string ODataUrl { get; }
    }

    /// <summary>
    /// The coclass of ID7ProjectItemODataInfo.
    /// </summary>
    public interface D7ProjectItemODataInfoXO : ID7ProjectItemODataInfo
    {
    }

    internal static class SecurityDatabase
    {
        public static string[] GetUserGroups(CnDBAIEntities context, string user)
        {
            user = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.FromString(user).User;
            return context.User_Domain_Links.Where(data => data.User_ID == user).Select(data => data.User_Domain).Distinct().ToArray();
        }
    }

    public class D7GetUserGroupsX : ID7GetUserGroups
    {
        public object GetUserGroups(string User)
        {
            using (var context = new CnDBAIEntities())
            {
                return SecurityDatabase.GetUserGroups(context, User);
            }
        }
    }

    /// <summary>
    /// The parameters of a model and their values for a user: one name/value pair per value, the
    /// values of his groups first, then his own (a parameter with none gives one empty value).
    /// </summary>
    public class D7GetSecureUserModelParametersValuesX : ID7GetSecureUserModelParametersValues
    {
        public void GetParameters(string User, string ModelFile, out object Names, out object Values)
        {
            // (the server reads its database apart from the caller's transaction; under Mono a WCF call leaves a
            // completed scope on the caller's thread, which the database's Open refuses)
            using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            using (var context = new CnDBAIEntities())
            {
                string user = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.FromString(User).User;
                string[] groups = SecurityDatabase.GetUserGroups(context, user);
                var parameters = context.ModParam.Where(data => data.Model == ModelFile).OrderBy(data => data.ParamName).ToList();
                var groupValues = context.ModParamValue.Where(data => groups.Contains(data.User_Domain)).ToList();
                var userValues = context.ModParamUserValue.Where(data => data.User_ID == user).ToList();
                var pairs = parameters.SelectMany(p =>
                {
                    var values = groupValues.Where(v => v.N_ == p.N_).Select(v => v.Value).Concat(userValues.Where(v => v.N_ == p.N_).Select(v => v.Value)).ToList();
                    return (values.Count == 0 ? new List<string> { string.Empty } : values).Select(v => new { p.ParamName, Value = v ?? string.Empty });
                }).ToList();
                Names = pairs.Select(data => data.ParamName).ToArray();
                Values = pairs.Select(data => data.Value).ToArray();
            }
        }
    }

    public class D7GetAllSecureUsersX : IGetUserProperties
    {
        /// <summary>
        /// The user's own parameter values, and UserProp_IsAdministrator: whether one of his
        /// active groups is a supervisor group.
        /// </summary>
        public IGenericPropertiesStore GetUserProperties(string User)
        {
            using (var context = new CnDBAIEntities())
            {
                string user = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.FromString(User).User;
                var values = context.ModParamUserValue.Where(data => data.User_ID == user)
                    .Join(context.ModParam, v => v.N_, p => p.N_, (v, p) => new { p.ParamName, v.Value })
                    .ToList();
                var properties = values.GroupBy(data => data.ParamName).ToDictionary(data => data.Key, data => (object)data.Last().Value);
                properties[UserPropertiesEnum.UserProp_IsAdministrator.ToString()] = context.User_Domain_Links.Where(data => data.User_ID == user)
                    .Join(context.User_Domains, l => new { l.CompanyID, l.User_Domain }, g => new { g.CompanyID, g.User_Domain }, (l, g) => g)
                    .Any(g => g.Supervisor == true && g.Actived != false);
                return new GenericPropertiesStore(properties);
            }
        }
    }

    internal class GenericPropertiesStore : IGenericPropertiesStore
    {
        private readonly Dictionary<string, object> _properties;

        public GenericPropertiesStore(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object GetAt(string name, int flags)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// The menus (descriptions) reachable by a user through his groups, of one type (0: all).
    /// </summary>
    public class D7GetSecureUserMenusX : ID7GetSecureUserMenus
    {
        public object GetSecureUserMenusEx(string UID, int Type, bool bManagePermissions)
        {
            using (var context = new CnDBAIEntities())
            {
                var groups = SecurityDatabase.GetUserGroups(context, UID);
                return context.Menu_Links.Where(data => groups.Contains(data.User_Domain))
                    .Join(context.Menus, l => l.MenuID, m => m.MenuID, (l, m) => m)
                    .Where(m => Type == 0 || m.Type == Type).ToList().Distinct()
                    .Select(m => (object)new SecureUserMenusDatas { MenuAlias = m.MenuID.ToString(), MenuDescription = m.Description, MenuPath = m.MenuPath })
                    .ToArray();
            }
        }
    }

    internal class SecureUserMenusDatas : ID7SecureUserMenusDatas
    {
        public string MenuDescription { get; set; }
        public string MenuPath { get; set; }
        public string MenuAlias { get; set; }
    }

    /// <summary>
    /// The items of a menu the user reaches through his groups: each folder of the menu's folder on disk is a
    /// shared-folder item, numbered from 1 as the portal numbers them (DVBLL.DVMenu).
    /// </summary>
    public class D7GetSecureUserMenuItemsX : ID7GetSecureUserMenuItems
    {
        public object GetSecureUserMenuItemsEx(string user, string[] groups, string menuPath, string menuDescription, int type)
        {
            using (var context = new CnDBAIEntities())
            {
                var allGroups = (groups ?? new string[0]).Concat(SecurityDatabase.GetUserGroups(context, user)).ToArray();
                var paths = context.Menu_Links.Where(data => allGroups.Contains(data.User_Domain))
                    .Join(context.Menus, l => l.MenuID, m => m.MenuID, (l, m) => m)
                    .Where(m => m.MenuPath == menuPath || m.Description == menuDescription)
                    .Select(m => m.MenuPath).Distinct().ToArray();
                int id = 0;
                return paths.Where(System.IO.Directory.Exists).SelectMany(System.IO.Directory.GetDirectories)
                    .Select(dir => (object)new SecureUserMenuItemsDatas
                    {
                        Type = 8, // a shared folder (066's MenuItemType.SharedFolder)
                        Item = new object[] { new MenuSharedFolderItemData { Id = ++id, Text = System.IO.Path.GetFileName(dir), Alias = System.IO.Path.GetFileName(dir), PhysicalPath = dir } },
                    }).ToArray();
            }
        }
    }

    public class SecureUserMenuItemsDatas : ID7SecureUserMenuItemsDatas
    {
        public int Type { get; set; }
        public object Item { get; set; }
        public object Right { get; set; }
    }

    public class MenuSharedFolderItemData : ID7MenuSharedFolderItemData
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string Alias { get; set; }
        public string PhysicalPath { get; set; }
    }

    public class D7ServerMiscToolsX
    {
        internal static readonly Dictionary<string, object> SessionUserGroups = new Dictionary<string, object>();

        public void SetSessionUserGroups(string User, object tab)
        {
            lock (SessionUserGroups)
            {
                SessionUserGroups[User] = tab;
            }
        }

        /// <summary>
        /// The licence server is absent: every access licence is refused (1, an unknown error).
        /// </summary>
        public int SetSecureUserAccessLicense(int timeoutInMinutes, int product, int licType, string user, string userHostAddress, string sessionID, string leoCnxID)
        {
            return 1;
        }

        public void RemoveSecureUserAccessLicense(int product, string user, string sessionID)
        {
        }

        /// <summary>
        /// No licence edition (0) is held.
        /// </summary>
        public int GetLicenseEdition()
        {
            return 0;
        }

        /// <summary>
        /// No licence is held: no user is counted and none is granted, client access refused.
        /// </summary>
        public void GetWebPortalInfo(out int cnt, out int deviceCnt, out int conCnt, out int devideConCnt, out bool hasClientAccess)
        {
            cnt = deviceCnt = conCnt = devideConCnt = 0;
            hasClientAccess = false;
        }

        /// <summary>
        /// The access licences held (product, licence type, user, host, minutes left): none, as none is ever granted.
        /// </summary>
        public string[][] GetSecureUserAccessLicenses()
        {
            return new string[0][];
        }

        /// <summary>
        /// No licence is held: its code is empty.
        /// </summary>
        public string GetLicenseCode()
        {
            return string.Empty;
        }
    }

    public class CnDOAuth2AuthorizedUserPropertiesXO : ICnDOAuth2AuthorizedUserProperties
    {
        private static readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public void SetData(string key, object data)
        {
            lock (_data)
            {
                _data[key] = data;
            }
        }

        public object GetData(string key)
        {
            lock (_data)
            {
                object data;
                return _data.TryGetValue(key, out data) ? data : null;
            }
        }
    }

    /// <summary>
    /// Sign-in of the native server (HTTP Basic): not rebuilt; it signs nobody in.
    /// </summary>
    public class D7BasicAuthenticate : ID7AuthenticateHlp
    {
        public bool Authenticate(object iContextProps, string authHeader)
        {
            return false;
        }

        public string UserName { get { return null; } }

        public string Password { get { return null; } }

        public bool DigestQopAuthRequired { get; set; }
    }

    /// <summary>
    /// Sign-in of the native server (HTTP Digest): not rebuilt; it signs nobody in.
    /// </summary>
    public class D7DigestAuthenticate : D7BasicAuthenticate, ID7DigestAuthenticate
    {
        public string HA1 { get { return null; } }
    }
}
