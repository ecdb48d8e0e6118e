using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>
    /// The signed-in portal user: the constructor checks the user name and password against the
    /// security database through the Driver service; User stays null when they are refused. Groups,
    /// rights and menus come from the Driver service too.
    /// </summary>
    [Serializable]
    public class DVUser
    {
        public DVUser(int ualTimeout, string uid, string userHostAddress, string pwd, string sessionID, string leoCnxID, DVSecurity.AuthMode authMode, string company)
        {
            UALTimeout = ualTimeout;
            UserHostAddress = userHostAddress;
            SessionID = sessionID;
            LeoCnxID = leoCnxID;
            AuthMode = authMode;
            AuthenticationType = authMode.ToString();
            Company = company ?? string.Empty;

            using (var users = new ZalviroUsersManagement())
            {
                // the service names the caller from the dvuser header (without it, from the Windows identity)
                users.InitConnection(DVSecurity.BuildDVUser(authMode, uid), leoCnxID);
                // (the service's GetUser throws for a name it doesn't know: such a name is refused as a wrong password is)
                IZalviRoUser zalviroUser = users.UserExists(Company, uid) ? users.GetUser(Company, uid) : null;
                if (zalviroUser == null || !zalviroUser.IsActive || zalviroUser.UserPwd != pwd)
                    return;

                User = uid;
                IsAdministrator = users.IsUserAdmin(Company, uid);
            }
            LoadGroupsAndRights();
        }

        /// <summary>
        /// A Windows user whom the web server has authenticated: logonName (DOMAIN\user) and his
        /// Windows groups. He is a portal user when the security database knows him.
        /// </summary>
        public DVUser(int ualTimeout, int authWinDirectoryType, string logonName, string userHostAddress, IdentityReferenceCollection winGroups, string sessionID, string leoCnxID, bool searchWindowsGroupsInAD, bool bQueryMode)
        {
            UALTimeout = ualTimeout;
            UserHostAddress = userHostAddress;
            SessionID = sessionID;
            LeoCnxID = leoCnxID;
            AuthMode = DVSecurity.AuthMode.Windows;
            Company = string.Empty;
            WinUser = logonName;
            AuthenticationType = authWinDirectoryType == 0 ? "Windows" : ((ZalviRo.Secure.UserManagement.WindowsAuthentication.DirectoryType)authWinDirectoryType).ToString();
            WinGroups = winGroups == null ? new string[0] : winGroups.Cast<IdentityReference>().Select(g =>
            {
                try { return g.Translate(typeof(NTAccount)).Value; }
                catch (Exception) { return g.Value; }
            }).ToArray();

            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection(DVSecurity.BuildDVUser(AuthMode, logonName), leoCnxID);
                IZalviRoUser zalviroUser = users.UserExists(Company, logonName) ? users.GetUser(Company, logonName) : null;
                if (zalviroUser == null || !zalviroUser.IsActive)
                    return;

                User = logonName;
                IsAdministrator = users.IsUserAdmin(Company, logonName);
            }
            LoadGroupsAndRights();
        }

        private void LoadGroupsAndRights()
        {
            using (var links = new ZalviroUsersGroupsManagement())
            {
                links.InitConnection(DVUserName, LeoCnxID);
                Groups = links.GetUserGroups(Company, User) ?? new string[0];
            }
            using (var rights = new ZalviroRightsManagement())
            {
                rights.InitConnection(DVUserName, LeoCnxID);
                _rights = (rights.GetUserAllRights(Company, User) ?? new IZalviRoRight[0]).Select(r => r.RightName).ToList();
            }
        }

        private List<string> _rights = new List<string>();
        private DVMenuList _menus;

        /// <summary>null when the sign-in was refused.</summary>
        public string User { get; private set; }
        public string Company { get; private set; }
        public bool IsAdministrator { get; private set; }
        public DVSecurity.AuthMode AuthMode { get; private set; }
        /// <summary>How the user was authenticated (the mode, or the Windows directory type).</summary>
        public string AuthenticationType { get; private set; }
        public bool IsKerberos { get; private set; }
        public int UALTimeout { get; private set; }
        public string UserHostAddress { get; private set; }
        /// <summary>The address the user's access licence was taken for.</summary>
        public string UserIP { get { return UserHostAddress; } }
        public string SessionID { get; private set; }
        public string LeoCnxID { get; private set; }
        /// <summary>The user's groups in the security database.</summary>
        public string[] Groups { get; private set; }
        /// <summary>The Windows account and groups (Windows authentication only).</summary>
        public string WinUser { get; private set; }
        public string[] WinGroups { get; private set; }

        /// <summary>The user as the engine and the security server name him (DVSecurity.BuildDVUser).</summary>
        public string DVUserName
        {
            get { return User == null ? null : DVSecurity.BuildDVUser(AuthMode, User); }
        }

        /// <summary>An administrator may everything; another user what the rights of that name grant him.</summary>
        private bool Can(string right)
        {
            return IsAdministrator || _rights.Contains(right, StringComparer.OrdinalIgnoreCase);
        }

        public bool CanCreateTask { get { return Can("CanCreateTask"); } }
        public bool CanCreateSchedule { get { return Can("CanCreateSchedule"); } }
        public bool CanCreatePivot { get { return Can("CanCreatePivot"); } }
        public bool CanCreateDashboard { get { return Can("CanCreateDashboard"); } }
        public bool CanManageFlows { get { return Can("CanManageFlows"); } }
        public bool CanManageUsers { get { return Can("CanManageUsers"); } }
        /// <summary>Only the security database's own users keep their password there (Windows, RADIUS, DDI users' live elsewhere).</summary>
        public bool CanChangePassword { get { return AuthMode == DVSecurity.AuthMode.ZALVIRO; } }

        /// <summary>The menus of the user's groups, read from the Driver service on first use.</summary>
        public DVMenuList DVMenus
        {
            get
            {
                if (_menus == null && User != null)
                {
                    DVMenuList menus = new DVMenuList();
                    using (var mm = new ZalviroMenusManagement())
                    {
                        mm.InitConnection(DVUserName, LeoCnxID);
                        IZalviRoMenu[] found = IsAdministrator ? mm.GetMenus(Company) : mm.GetGroupsMenus(Company, Groups ?? new string[0]);
                        foreach (IZalviRoMenu menu in found ?? new IZalviRoMenu[0])
                            if (menus.FindByAlias(menu.MenuAlias) == null)
                                menus.Add(new DVMenu(menu));
                    }
                    _menus = menus;
                }
                return _menus;
            }
        }

        /// <summary>The user signed in to the current request's session (null outside a request or before sign-in).</summary>
        internal static DVUser SignedIn
        {
            get
            {
                var context = System.Web.HttpContext.Current;
                return context == null || context.Session == null ? null : context.Session["DVUser"] as DVUser;
            }
        }

        public DVMenu GetMenu(string alias)
        {
            return DVMenus == null ? null : DVMenus.FindByAlias(alias);
        }
    }
}
