/*
 * Keeps a user's web state in the ASP.NET session under fixed string keys, and builds or tears
 * down the authenticated DVUser that most other state depends on. GetDVUser is the entry point for
 * authentication: when no user is cached, it builds one from the Windows logon identity or from
 * the UID/PWD cookie values, caches it in the session and returns it, or hands off to the license
 * check and login redirect. Logout undoes that: it releases the user's license and locks, then
 * clears the session entry, the cookie values and the user's entry in the shared task-manager
 * cache. The remaining members are thin session accessors, some with defaults, lazy creation or
 * reload rules.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using ZalviRo;
using ZalviRo.Core;
using ZalviRo.Core.Win32;
using DVBLL;

namespace DVWEB
{
    public static class DWState
    {
    
        /// <summary>
        /// Ends a user's web session. It can be called with an explicit session, or with null to
        /// use the current request's session, in which case it returns at once if no user is stored
        /// there.
        /// </summary>
        public static void Logout(HttpSessionState session = null)
        {
            Kernel.OutputDebugString("*** Session_End ***");

            DVUser dvUser;
            if (session==null)
            {
                if (HttpContext.Current.Session[_DVUser] != null)
                {
                    // With the session entry already present, the DVUser getter returns the stored
                    // user. When custom authentication is on, the getter first runs the license
                    // check on that user.
                    dvUser = DVUser;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // The literal key here is the same string as _DVUser.
                dvUser = (DVUser)session["DVUser"];
            }


            if (dvUser != null)
            {
                var user = dvUser.User;
                var ip = dvUser.UserIP;

                // The license and the locks are released before the session entry is cleared,
                // because both calls need the user name and IP held by the DVUser object.
                DVLicense.RemoveSecureUserAccessLicense(user, ip);
                DVSecure.RemoveAllLocksForUser(user);

                // Outside a request, for example at session end, HttpContext.Current can be null.
                // In that case only the license and lock cleanup above runs, and the session,
                // cookies and cache are left alone.
                if (HttpContext.Current != null)
                {
                    HttpContext.Current.Session["DVUser"] = null;

                    DWCookie.UID = string.Empty;
                    DWCookie.PWD = string.Empty;

                    // the task managers of every user are cached together: only this user's go
                    var dvTaskManagers = HttpContext.Current.Cache["dvTaskManager"] as System.Collections.Generic.Dictionary<string, DVBLL.DVTaskManager>;
                    // This builds a new dictionary without the user's key and stores it back in
                    // the cache, rather than editing the cached one. For example, entries for u1
                    // and u2 with user u1 leave only u2. If no dictionary is cached yet, an empty
                    // one is stored.
                    HttpContext.Current.Cache["dvTaskManager"] = dvTaskManagers == null ? new System.Collections.Generic.Dictionary<string, DVBLL.DVTaskManager>() : dvTaskManagers.Where(m => m.Key != user).ToDictionary(m => m.Key, m => m.Value);
                }
            }
        }


        public static DVUser GetDVUserNOExtraStuff()
        {
            return (DVUser)HttpContext.Current.Session[_DVUser];
        }
        public static void SetDVUserNOExtraStuff(DVUser dvUser)
        {
            HttpContext.Current.Session[_DVUser] = dvUser;
        }


        /// <summary>
        /// Returns the session's user and builds one on first use. When custom authentication is
        /// on, the license check runs first on whatever user is stored. A new user is only built
        /// when none is cached and neither custom nor post-Windows authentication is enabled;
        /// otherwise the stored value, possibly null, is returned.
        /// </summary>
        public static DVUser GetDVUser(bool bQueryMode)
        {
            if (Global.UseCustomAuthentication)
            {
                Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, (DVUser)HttpContext.Current.Session[_DVUser]);
            }

            if (HttpContext.Current.Session[_DVUser] == null && !Global.UseCustomAuthentication && !Global.UsePostWindowsAuthenticate)
            {
                HttpContext.Current.Trace.Write("DVUser.get", "Session[_DVUser] == null");
                if (Global.DWAuthMode == DVBLL.DVSecurity.AuthMode.Windows)
                {
                    HttpContext.Current.Trace.Write("DVUser.get", "AuthMode.Windows");
                    // In Windows mode the user is built from the request's logon identity name and
                    // group list, the client address, the session ID and the LeoCnxID connection
                    // value.
                    DVUser user = new DVUser(Global.UALTimeout, Global.AuthWinDirectoryType, HttpContext.Current.Request.LogonUserIdentity.Name, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), HttpContext.Current.Request.LogonUserIdentity.Groups, HttpContext.Current.Session.SessionID, LeoCnxID, Global.SearchWindowsGroupsInAD, bQueryMode);
                    // A null User means the identity was not accepted. The license check below
                    // then gets the failed user; if it does not redirect, control falls through
                    // and the null session value is returned.
                    if (user.User != null)
                    {
                        HttpContext.Current.Session[_DVUser] = user;
                        HttpContext.Current.Trace.Write("DVUser.get", "return dvUser");
                        return user;
                    }
                    Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, user);
                }
                else
                {
                    HttpContext.Current.Trace.Write("DVUser.get", "AuthMode.Forms");
                    string UID = DWCookie.UID;
                    string PWD = DWCookie.PWD;
					DVUser user = null;
                    // A missing or empty cookie value sends the browser to the login page.
                    // Redirect with endResponse true ends the request, so the constructor below is
                    // not reached in that case.
                    if (UID == null || UID == string.Empty || PWD == null || PWD == string.Empty)
                    {
                        HttpContext.Current.Trace.Write("DVUser.get", "Redirect to Login.aspx");
                        HttpContext.Current.Response.Redirect("~/Login.aspx", true);
                    }
                    user = new DVUser(Global.UALTimeout, UID, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), PWD, HttpContext.Current.Session.SessionID, LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);
                    if (user.User != null)
                    {
                        // After a successful forms login, the same cookie values are written back.
                        DWCookie.UID = UID;
                        DWCookie.PWD = PWD;
                        HttpContext.Current.Session[_DVUser] = user;
                        HttpContext.Current.Trace.Write("DVUser.get", "return dvUser");
                        return user;
                    }
                    Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, user);
                }
            }
            HttpContext.Current.Trace.Write("DVUser.get", "return Session[_DVUser]");
            return (DVUser)HttpContext.Current.Session[_DVUser];
        }



        /// <summary>
        /// Same flow as GetDVUser(bool), but it reads and writes the session, trace and request
        /// through the given page instead of HttpContext.Current.
        /// </summary>
        public static DVUser GetDVUser(System.Web.UI.Page page, bool bQueryMode)
        {
            if (Global.UseCustomAuthentication)
            {
                Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, (DVUser)HttpContext.Current.Session[_DVUser]);
            }

            if (page.Session[_DVUser] == null && !Global.UseCustomAuthentication && !Global.UsePostWindowsAuthenticate)
            {
                page.Trace.Write("DVUser.get", "Session[_DVUser] == null");
                if (Global.DWAuthMode == DVBLL.DVSecurity.AuthMode.Windows)
                {
                    page.Trace.Write("DVUser.get", "AuthMode.Windows");
                    DVBLL.DVUser user = new DVBLL.DVUser(Global.UALTimeout, Global.AuthWinDirectoryType, page.Request.LogonUserIdentity.Name, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), page.Request.LogonUserIdentity.Groups, page.Session.SessionID, LeoCnxID, Global.SearchWindowsGroupsInAD, bQueryMode);
                    if (user.User != null)
                    {
                        page.Session[_DVUser] = user;
                        page.Trace.Write("DVUser.get", "return dvUser");
                        return user;

                    }
                    Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, user);
                }
                else
                {
                    page.Trace.Write("DVUser.get", "AuthMode.Forms");
                    string UID = DWCookie.UID;
                    string PWD = DWCookie.PWD;
					DVBLL.DVUser user = null;
                    if (UID == null || UID == string.Empty || PWD == null || PWD == string.Empty)
                    {
                        page.Trace.Write("DVUser.get", "Redirect to Login.aspx");
                        page.Response.Redirect("~/Login.aspx", true);
                    }
                    user = new DVUser(Global.UALTimeout, UID, ZalviroUri.GetUserHostAddress(page.Request), PWD, page.Session.SessionID, LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);
                    if (user.User != null)
                    {
                        DWCookie.UID = UID;
                        DWCookie.PWD = PWD;
                        page.Session[_DVUser] = user;
                        page.Trace.Write("DVUser.get", "return dvUser");
                        return user;
                    }
                    Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, user);
                }
            }
            page.Trace.Write("DVUser.get", "return Session[_DVUser]");
            return (DVUser)page.Session[_DVUser];
        }



        /// <summary>
        /// Reading this property is not a plain session read: it runs GetDVUser(false), which can
        /// build a user or redirect. Setting it writes the session entry directly.
        /// </summary>
        public static DVUser DVUser
		{ 
            get
            {               
                return GetDVUser(false);
            } 
            set 
            {
                HttpContext.Current.Trace.Write("DVUser.set");
                HttpContext.Current.Session[_DVUser] = value;
            } 
        } 


        public static DVNavMenuState NavMenuState 
        { 
            get 
            { 
                // When no state is stored, Init is returned but not saved, so the session stays
                // empty until the setter runs.
                if (HttpContext.Current.Session[_DVNavMenuState] == null)
                {
                    HttpContext.Current.Trace.Write("NavMenuState.get", "return DVNavMenuState.Init");
                    return DVNavMenuState.Init;
                }
                else
                {
                    HttpContext.Current.Trace.Write("NavMenuState.get", "return Session[_DVNavMenuState]");
                    return (DVNavMenuState)HttpContext.Current.Session[_DVNavMenuState];
                }
            } 
            set 
            {
                HttpContext.Current.Session[_DVNavMenuState] = value;
            } 
        } 

		public static string MenuAlias
		{ 
            get 
            {               
                return (string)HttpContext.Current.Session[_MenuAlias];
            } 
            set 
            {
                HttpContext.Current.Session[_MenuAlias] = value; 
            } 
        } 
        public static string LeoCnxID
        {
            get
            {
                return (string)HttpContext.Current.Session[_LeoCnxID];
            }
            set
            {
                HttpContext.Current.Session[_LeoCnxID] = value;
            }
        } 

        /// <summary>
        /// Session and view-state keys. Each getter and setter pair reads and writes the same key,
        /// so changing a string here makes values stored under the old key unreachable for existing
        /// sessions.
        /// </summary>
        public readonly static string _DVUser = "DVUser";
        public readonly static string _PWD = "PWD";
        private readonly static string _DVNavMenuState = "DVNavMenuState";
        private readonly static string _DVMenuExeItem = "DVMenuExeItem";
        private readonly static string _DVLastTreeTaskItem = "DVLastTreeTaskItem";
        private readonly static string _DVTaskName = "DVTaskName";
        private readonly static string _DVScheduleName = "DVScheduleName";
        private readonly static string _OutputFormat = "OutputFormat";
        private readonly static string _OutputFormatOthers = "OutputFormatOthers";
        private readonly static string _MenuAlias = "MenuAlias";
        private readonly static string _LeoCnxID = "LeoCnxID";
        private readonly static string _DVDS = "DVDS";
        private readonly static string _DVStockAlerts = "DVStockAlerts";
        private readonly static string _OutputDefaultTopics = "OutputDefaultTopics";
        private readonly static string _ViewContentToDisplay = "ViewContentToDisplay";
        private readonly static string _LastDirDestExportTask = "LastDirDestExportTask";
        private readonly static string _RoambiAllViewsInSameSheet = "RoambiAllViewsInSameSheet";
        private readonly static string _RoambiCellDest = "RoambiCellDest";
        private readonly static string _RoambiSheetDest = "RoambiSheetDest";
        private readonly static string _CalendarFolderFolderContent = "CalendarFolderFolderContent";
        private readonly static string _DDIPathsManagerForBrowsing = "DDIPathsManagerForBrowsing";


        public static DWMenuItems.MenuLinkList GridItems
        {
            get
            {
                return (DWMenuItems.MenuLinkList)HttpContext.Current.Session[_DVDS];
            }
            set
            {
                HttpContext.Current.Session[_DVDS] = value;
            }
        } 
        public static string ViewContentToDisplay
        {
            get
            {
                // This getter and setter tolerate a missing session: the getter returns null and
                // the setter does nothing, instead of throwing.
                if (HttpContext.Current.Session != null)
                {
                    return (string)HttpContext.Current.Session[_ViewContentToDisplay];
                }
                return null;
            }
            set
            {
                if (HttpContext.Current.Session != null)
                {
                    HttpContext.Current.Session[_ViewContentToDisplay] = value;
                }
            }
        }


        public static DWMenuItems.MenuLink GetHomeRootLink(string t = "")
        {
            // Differs from GetHomeRootLink2 only by the icon and the optional empty target.
            return new DWMenuItems.MenuLink() { Text = Resources.Resources.GLOBAL_HomePage, URL = "~/Home.aspx", target = t, AwesomeIco = "fa-home"};
        }
        public static DWMenuItems.MenuLink GetHomeRootLink2(string t)
        {
            return new DWMenuItems.MenuLink() { Text = Resources.Resources.GLOBAL_HomePage, URL = "~/Home.aspx", target = t};
        }

        public static DWMenuItems.MenuLink GetShedulesLink(string t)
        {
            return new DWMenuItems.MenuLink() { Text = Resources.Tasks.TASKS_Schedules, URL = "~/Tasks/Schedules.aspx", target = t };
        }

        public static DWMenuItems.MenuLink GetTasksLink(string t)
        {
            return new DWMenuItems.MenuLink() { Text = Resources.Tasks.TASKS_Tasks, URL = "~/Tasks/Tasks.aspx", target = t };
        }
        
        /// <summary>
        /// Maps the current navigation state to its section link. States without a case, including
        /// the Init default, fall through and return an empty MenuLink with no URL or text.
        /// </summary>
        public static DWMenuItems.MenuLink GetCurrentNavMenuSectionLink(string t = "")
        {
            DWMenuItems.MenuLink res = new DWMenuItems.MenuLink();
            switch (DWState.NavMenuState)
            {
                case DVNavMenuState.Browse:
                    res.URL = "~/Menus/Menus.aspx";
                    res.Text = Resources.Resources.MENUS_Section_Title;
                    res.target = t;
                    break; 
                case DVNavMenuState.Configure:
                    res.URL = "~/Parameters/Parameters.aspx";
                    res.Text = Resources.Resources.PARAMETERS_Section_Title;
                    res.target = t;
                    break;
                case DVNavMenuState.Create:
                    res.URL = "~/Create/Create.aspx";
                    res.Text = Resources.Resources.CREATE_Section_Title; 
                    res.target = t;
                    break;
                case DVNavMenuState.Planify:
                    res.URL = "~/Tasks/Planify.aspx";
                    res.Text = Resources.Tasks.TASKS_Section_Title; 
                    res.target = t;
                    break;
                case DVNavMenuState.Publish:
                    res.URL = "~/Publish/EditRSS.aspx";
                    res.Text = Resources.Resources.PUBLISH_Section_Title; 
                    res.target = t;
                    break;
            }
            return res;
        }

        private static string BuildPathFromQS(NameValueCollection qs)
        {
            // The five key parts come from the current query string through DVQS, so the
            // query-string overloads below key items by the page address.
            return BuildPath(DVQS.GetMenuAlias(qs), DVQS.GetMenuItemId(qs), DVQS.GetRelativePath(qs), DVQS.GetItemType(qs), DVQS.GetItemName(qs));

        }
        /// <summary>
        /// Joins the five parts with slashes. For example, "M", "3", "a/b", "T" and "x" give
        /// "M/3/a/b/T/x". StringBuilder appends nothing for a null part, so a null menu item gives
        /// "M//a/b/T/x".
        /// </summary>
        private static string BuildPath(string menuAlias, string menuItem, string relPath, string itemType, string itemName)
        {
            StringBuilder res = new StringBuilder();

            res.Append(menuAlias);
            res.Append("/");
            res.Append(menuItem);
            res.Append("/");
            res.Append(relPath);
            res.Append("/");
            res.Append(itemType);
            res.Append("/");
            res.Append(itemName);

            return res.ToString();
        }
        
        /// <returns>
        /// Possible to return "NULL" of dvMenuExeItem
        /// </returns>
        public static DVMenuExeItem GetMenuExeItem(HttpContext context, string Key)
        {
            // The dictionary is read from the current request's session. If it was never created,
            // null is returned; TryGetValue also leaves null for an unknown key.
            CustomDictionary<string, DVMenuExeItem> menuExeItemDictionary = (CustomDictionary<string, DVMenuExeItem>)HttpContext.Current.Session[_DVMenuExeItem];
            if (menuExeItemDictionary == null)
            {
                return null;
            }
            else
            {
                DVMenuExeItem dvMenuExeItem = null;
                menuExeItemDictionary.TryGetValue(Key, out dvMenuExeItem);
                return dvMenuExeItem;
            }
        } 
        
        public static void SetMenuExeItem(HttpContext context, string key, DVMenuExeItem dvMenuExeItem)
        {
            CustomDictionary<string, DVMenuExeItem> menuExeItemDictionary = (CustomDictionary<string, DVMenuExeItem>)HttpContext.Current.Session[_DVMenuExeItem];
            // The dictionary is created on first store and put into the session before the item is
            // added.
            if (menuExeItemDictionary == null)
            {
                //No more than 10 items may be stored in the dictionary
                menuExeItemDictionary = new CustomDictionary<string, DVMenuExeItem>() { MaxItemsToHold = 10 };
                context.Session[_DVMenuExeItem] = menuExeItemDictionary;
            }
            menuExeItemDictionary.Add(key, dvMenuExeItem);
        }

        public static DVMenuExeItem GetMenuExeItem(HttpContext context, string menuAlias, string menuItem, string relPath, string itemType, string itemName)
        {
            // Builds the same key as SetMenuExeItem's path form, so both sides must pass the parts
            // in the same order.
            return GetMenuExeItem(context, BuildPath(menuAlias, menuItem, relPath, itemType, itemName));
        }

        public static DVMenuExeItem GetMenuExeItem(HttpContext context)
        {
            // Reads the item for the current query string. A lookup on another page with the same
            // five query values finds the same item.
            return GetMenuExeItem(context, BuildPathFromQS(context.Request.QueryString));
        }

        public static void SetMenuExeItem(HttpContext context, DVMenuExeItem dvMenuExeItem)
        {
            SetMenuExeItem(context, BuildPathFromQS(context.Request.QueryString), dvMenuExeItem);
        }



        /// <summary>
        /// EXPIMP Task Directory
        /// </summary>
        public static string DVLastTreeTaskItem
        {
            get
            {
                return (string)HttpContext.Current.Session[_DVLastTreeTaskItem];
            }
            set
            {
                HttpContext.Current.Session[_DVLastTreeTaskItem] = value;
            }
        }

        public static string DVTaskName
        {
            get
            {
                return (string)HttpContext.Current.Session[_DVTaskName];
            }
            set
            {
                HttpContext.Current.Session[_DVTaskName] = value;
            }
        }
        public static string DVScheduleName
        {
            get
            {
                return (string)HttpContext.Current.Session[_DVScheduleName];
            }
            set
            {
                HttpContext.Current.Session[_DVScheduleName] = value;
            }
        }


        public static System.Collections.Generic.Dictionary<string, string> OutputDefaultTopics
        {
            get
            {
                return (System.Collections.Generic.Dictionary<string, string>)HttpContext.Current.Session[_OutputDefaultTopics];
            }
            set
            {
                HttpContext.Current.Session[_OutputDefaultTopics] = value;
            }
        }



        public static string LastDirDestExportTask
        {
            get
            {
                return (string)HttpContext.Current.Session[_LastDirDestExportTask];
            }
            set
            {
                HttpContext.Current.Session[_LastDirDestExportTask] = value;
            }
        }

        public static DVAlerts DVStockAlerts
        {
            get
            {
                // Alerts are cached per session together with the culture they were loaded for.
                DVAlerts basAlerts = (DVAlerts)HttpContext.Current.Session[_DVStockAlerts];
                string currentCultureName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                // They are reloaded when none are stored or the thread culture has changed. For
                // example, alerts loaded for "fr-FR" are rebuilt on the first read under "en-US"
                // and stored through the setter.
                if (basAlerts == null || basAlerts.CurrentCultureName != currentCultureName)
                {
                    basAlerts = new DVAlerts();
                    basAlerts.LoadAlerts(currentCultureName);
                    DVStockAlerts = basAlerts;
                    return basAlerts;
                }
                else
                {
                    return (DVAlerts)HttpContext.Current.Session[_DVStockAlerts];
                }
            }
            set
            {
                HttpContext.Current.Session[_DVStockAlerts] = value;
            }
        }


        /// <summary>
        /// Output format can live in two places: a page's StateBag (view state), through these
        /// overloads, or the session, through the parameterless ones. The two are independent.
        /// </summary>
        public static void SetOutputFormat(System.Web.UI.StateBag bag, DWOutputFormat f)
        {
            bag[_OutputFormat] = f;
        }


        public static DWOutputFormat GetOutputFormat(System.Web.UI.StateBag bag)
        {
            // An empty bag slot reads as None instead of failing the cast.
            return (DWOutputFormat)(bag[_OutputFormat] ?? DWOutputFormat.None); 
        }


        public static void SetOutputFormat(DWOutputFormat f)
        {
            HttpContext.Current.Session[_OutputFormat] = f;
        }
        
        public static DWOutputFormat GetOutputFormat()
        {
            // An unset session value reads as None.
            return (DWOutputFormat)(HttpContext.Current.Session[_OutputFormat] ?? DWOutputFormat.None); 
        }

        public static string GetOutputFormatOthers()
        {
            return (string)HttpContext.Current.Session[_OutputFormatOthers];
        }

        public static void SetOutputFormatOthers(string s)
        {
            HttpContext.Current.Session[_OutputFormatOthers] = s;
        }

        public static void SetOutputFormatOthers(System.Web.UI.StateBag bag, string s)
        {
            bag[_OutputFormatOthers] = s;
        }

        public static string GetOutputFormatOthers(System.Web.UI.StateBag bag)
        {
            return (string)bag[_OutputFormatOthers];
        }
        //ROAMBI
        public static bool GetRoambiAllViewsInSameSheet()
        {
            // An unset value reads as true.
            return (bool)(HttpContext.Current.Session[_RoambiAllViewsInSameSheet] ?? true);
        }

        public static void SetRoambiAllViewsInSameSheet(bool b)
        {
            HttpContext.Current.Session[_RoambiAllViewsInSameSheet] = b;
        }
        //ROAMBI
        public static string GetRoambiSheetDest()
        {
            return (string)HttpContext.Current.Session[_RoambiSheetDest];
        }

        public static void SetRoambiSheetDest(string s)
        {
            HttpContext.Current.Session[_RoambiSheetDest] = s;
        }
        public static string GetRoambiCellDest()
        {
            return (string)HttpContext.Current.Session[_RoambiCellDest];
        }

        public static void SetRoambiCellDest(string s)
        {
            HttpContext.Current.Session[_RoambiCellDest] = s;
        }

        /// <summary>
        /// IsNewSession is only true on the request that created the session. The first call stores
        /// that answer under MyIsNewSession, and later calls in the same session return the stored
        /// value until the setter changes it. For example, a session created on this request reads
        /// true here and on every later request until someone sets it false.
        /// </summary>
        public static bool GetMyIsNewSession(HttpSessionState session)
        {
            object _MyIsNewSession=session["MyIsNewSession"];
            if (_MyIsNewSession == null)
            {
                SetMyIsNewSession(session, session.IsNewSession);
                return session.IsNewSession;
            }
            else
            {
                return (bool)_MyIsNewSession;
            }
        }
        private static void SetMyIsNewSession(HttpSessionState session, bool value)
        {
            session["MyIsNewSession"] = value;
        }
        public static bool MyIsNewSession
        {
            get
            {
                return GetMyIsNewSession(HttpContext.Current.Session);
            }
            set
            {
                SetMyIsNewSession(HttpContext.Current.Session, value);
            }
        }

        /// <summary>
        /// Returns the cached calendar content when it matches the request. It is rebuilt if
        /// bReload is set, nothing is cached, or the cached menu alias, item ID, physical path or
        /// relative path differ from the arguments. For example, changing only relPath from "a" to
        /// "b" triggers a rebuild.
        /// </summary>
        public static DVCalendarFolderContent GetCalendarFolderContent(DVMenuSharedFolderItem dvMenuSharedFolderItem, string relPath, bool bReload)
        {
            DVCalendarFolderContent dvCalendarFolderContent = (DVCalendarFolderContent)HttpContext.Current.Session[_CalendarFolderFolderContent];
            if (bReload || dvCalendarFolderContent == null || dvCalendarFolderContent.MenuID != dvMenuSharedFolderItem.Menu.Alias || dvCalendarFolderContent.MenuItemID != dvMenuSharedFolderItem.Id || dvCalendarFolderContent.PhysicalPath != dvMenuSharedFolderItem.PhysicalPath || dvCalendarFolderContent.RelativePath != relPath)
            {
                // Rebuilding passes the DVUser property, so this call can itself trigger user
                // construction or a redirect.
                dvCalendarFolderContent = dvMenuSharedFolderItem.GetXMLContentAsCalendar(DVUser, relPath);
                SetCalendarFolderFolderContent(dvCalendarFolderContent);
            }
            return dvCalendarFolderContent;
        }
        public static void SetCalendarFolderFolderContent(DVCalendarFolderContent dvCalFolderContent)
        {
            HttpContext.Current.Session[_CalendarFolderFolderContent] = dvCalFolderContent;
        }

        public static DVDDIPathsManager GetDDIPathsManagerForBrowsing()
        {
            // One manager is created on first request and reused for the rest of the session.
            if (HttpContext.Current.Session[_DDIPathsManagerForBrowsing] == null)
            {
                HttpContext.Current.Session[_DDIPathsManagerForBrowsing] = new DVDDIPathsManager();
            }
            return (DVDDIPathsManager)HttpContext.Current.Session[_DDIPathsManagerForBrowsing];
        }

    }
}
