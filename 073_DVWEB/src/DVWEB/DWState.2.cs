/*
 * Keeps each user's web state in the ASP.NET session behind static accessors keyed by the string
 * constants below, with a few output settings in a page StateBag, so pages never touch Session
 * directly. GetDVUser is the hub: on first access it builds and caches the logged-in DVUser
 * according to the authentication mode. Logout undoes that by releasing the user's license and
 * locks, clearing the session user and identity cookies, and dropping the user's task manager from
 * the shared cache. Several getters create a default object on first read and store it, so later
 * reads in the same session return that instance. Most members read HttpContext.Current, so they
 * must run inside a request.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

using DVBLL;

using ZalviRo;
using ZalviRo.Core.Win32;

namespace DVWEB
{
    public static class DWState
    {
        /// <summary>
        /// Key names under which values are stored. The two public keys let other code reach the
        /// same session entries, while the private ones are used only through the accessors here.
        /// One name can serve two stores: _OutputFormat and _OutputFormatOthers each have a session
        /// copy and a StateBag copy, and the two are independent.
        /// </summary>
        public static readonly string _DVUser = "DVUser";
        public static readonly string _PWD = "PWD";
        private static readonly string _DVNavMenuState = "DVNavMenuState";
        private static readonly string _DVMenuExeItem = "DVMenuExeItem";
        private static readonly string _DVLastTreeTaskItem = "DVLastTreeTaskItem";
        private static readonly string _DVTaskName = "DVTaskName";
        private static readonly string _DVScheduleName = "DVScheduleName";
        private static readonly string _OutputFormat = "OutputFormat";
        private static readonly string _OutputFormatOthers = "OutputFormatOthers";
        private static readonly string _MenuAlias = "MenuAlias";
        private static readonly string _LeoCnxID = "LeoCnxID";
        private static readonly string _DVDS = "DVDS";
        private static readonly string _DVStockAlerts = "DVStockAlerts";
        private static readonly string _OutputDefaultTopics = "OutputDefaultTopics";
        private static readonly string _ViewContentToDisplay = "ViewContentToDisplay";
        private static readonly string _LastDirDestExportTask = "LastDirDestExportTask";
        private static readonly string _RoambiAllViewsInSameSheet = "RoambiAllViewsInSameSheet";
        private static readonly string _RoambiCellDest = "RoambiCellDest";
        private static readonly string _RoambiSheetDest = "RoambiSheetDest";
        private static readonly string _CalendarFolderFolderContent = "CalendarFolderFolderContent";
        private static readonly string _DDIPathsManagerForBrowsing = "DDIPathsManagerForBrowsing";

        /// <summary>
        /// Ends a user's login. Without a session argument it works on the current request's
        /// session and returns at once if no user is stored. Its read goes through the DVUser
        /// property and so GetDVUser, which can run the license check when custom authentication is
        /// on. With a session argument the user is read straight from that session, with no
        /// authentication logic.
        /// </summary>
        public static void Logout(HttpSessionState session = null)
        {
            Kernel.OutputDebugString("*** Session_End ***");

            DVBLL.DVUser dvUser = null;
            if (session == null)
            {
                // executing by an user thread
                if (HttpContext.Current.Session[_DVUser] != null)
                {
                    dvUser = DVUser;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // if we are here, we are executing from the server Timer thread (i.e. session threads thru Global.Session_End...)
                dvUser = (DVBLL.DVUser)session[_DVUser];
            }

            if (dvUser != null)
            {
                string userName = dvUser.User;
                string userIP = dvUser.UserIP;

                // The license held for this user name and IP pair is released, then every lock
                // under the user name, before any session cleanup, so both run even when
                // HttpContext.Current is null and the cleanup block is skipped.
                DVLicense.RemoveSecureUserAccessLicense(userName, userIP);

                DVSecure.RemoveAllLocksForUser(userName);

                // finnaly clean session
                if (HttpContext.Current != null)
                {
                    // kill DVUser (var de session) = user is not loged anymore...
                    HttpContext.Current.Session[_DVUser] = null;
                    // kill IDENT info = user is not loged even if executes the Login page...
                    DWCookie.UID = string.Empty;
                    // Emptying both cookies means GetDVUser in Forms mode finds no credentials and
                    // redirects to the login page instead of silently logging the user back in.
                    DWCookie.PWD = string.Empty;
                    // clean the DVTaskManager of this user alone: the cache holds every user's
                    var dvTaskManagers = HttpContext.Current.Cache["dvTaskManager"] as Dictionary<string, DVTaskManager>;
                    // The shared cache entry is rebuilt without this user's key rather than edited
                    // in place, so other users' task managers survive. For example, keys alice and
                    // bob with userName alice leave only bob. When the cache holds no dictionary,
                    // an empty one is stored instead.
                    HttpContext.Current.Cache["dvTaskManager"] = dvTaskManagers == null ? new Dictionary<string, DVTaskManager>() : dvTaskManagers.Where(m => m.Key != userName).ToDictionary(m => m.Key, m => m.Value);

                }

            }
        }

        // in some cases (when we want to update DVUser in some cleaning functions) ...
        // this don't do any extra stuff... (no digest authentification...)
        public static DVUser GetDVUserNOExtraStuff()
        {
            // Returns null when no user is stored, and never creates a user or redirects.
            return (DVUser)HttpContext.Current.Session[_DVUser];
        }

        // in some cases (when we want to save DVUser in some cleaning functions) ...
        // this don't do any extra stuff... (no digest authentification...)
        public static void SetDVUserNOExtraStuff(DVBLL.DVUser dvUser)
        {
            HttpContext.Current.Session[_DVUser] = dvUser;
        }

        /// <summary>
        /// Returns the session user, creating it on first access. When custom authentication is on,
        /// the license check runs first on whatever user is stored, possibly null. A new user is
        /// built only when none is stored and neither custom nor post-Windows authentication is in
        /// use. Otherwise the stored value, possibly null, is returned. bQueryMode reaches only the
        /// Windows-mode constructor.
        /// </summary>
        public static DVBLL.DVUser GetDVUser(bool bQueryMode)
        {
            // si on utilise pas du tout l'authentification (user connecté en mode windows)
            // mais qu'on utilise quand meme UAL pour accéder à Datavision, on redirige vers la page d'accueil
            // alors qu'il n'y a pas de login user name & password sur la page d'accueil...
            // d'où le test suivant pour detecter ce cas de figure...
            if (Global.UseCustomAuthentication)
            {
                Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, (DVBLL.DVUser)HttpContext.Current.Session[_DVUser]);
            }


            if ((HttpContext.Current.Session[_DVUser] == null)
                 && (!Global.UseCustomAuthentication)
                 && (!Global.UsePostWindowsAuthenticate)
                 )
            {
                HttpContext.Current.Trace.Write("DVUser.get", "Session[_DVUser] == null");

                // Windows mode takes the account name and group list from the request's logon
                // identity rather than cookies, so no login page is involved.
                if (Global.DWAuthMode == DVSecurity.AuthMode.Windows)
                {
                    HttpContext.Current.Trace.Write("DVUser.get", "AuthMode.Windows");
                    // UALTimeout already use Minute internaly !!!
                    DVBLL.DVUser myDvUser = new DVBLL.DVUser(Global.UALTimeout, Global.AuthWinDirectoryType, HttpContext.Current.Request.LogonUserIdentity.Name, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), HttpContext.Current.Request.LogonUserIdentity.Groups, HttpContext.Current.Session.SessionID, LeoCnxID, Global.SearchWindowsGroupsInAD, bQueryMode);

                    // A user whose User is null was not accepted. The license check then gets the
                    // chance to redirect; if it does not, control falls through to the final
                    // return, which yields the still-empty session value.
                    if (myDvUser.User != null)
                    {
                        HttpContext.Current.Session[_DVUser] = myDvUser;
                        HttpContext.Current.Trace.Write("DVUser.get", "return dvUser");
                        return myDvUser;
                    }
                    else
                        Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, myDvUser);

                }
                else
                {
                    HttpContext.Current.Trace.Write("DVUser.get", "AuthMode.Forms");
                    string uid = DWCookie.UID;
                    string pwd = DWCookie.PWD;

                    DVBLL.DVUser myDvUser;

                    // Both cookie values must be present. For example, a set UID with an empty PWD
                    // sends the browser to the login page, and the true argument ends the response
                    // there, so no user is built from empty credentials.
                    if ((uid == null) || (uid == string.Empty) || (pwd == null) || (pwd == string.Empty))
                    {
                        HttpContext.Current.Trace.Write("DVUser.get", "Redirect to Login.aspx");
                        HttpContext.Current.Response.Redirect("~/Login.aspx", true); // ? quand il faut s'authentifier 
                    }

                    // wait ! UALTimeout already use Minute internaly !!!
                    myDvUser = new DVBLL.DVUser(Global.UALTimeout, uid, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), pwd, HttpContext.Current.Session.SessionID, LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);

                    if (myDvUser.User != null)
                    {
                        // Cookies are rewritten and the user cached only on success, so later
                        // calls in the session skip this whole branch and return the stored user.
                        DWCookie.UID = uid;
                        DWCookie.PWD = pwd;
                        HttpContext.Current.Session[_DVUser] = myDvUser;
                        HttpContext.Current.Trace.Write("DVUser.get", "return dvUser");
                        return myDvUser;
                    }
                    else
                        Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, myDvUser);
                }

            }

            HttpContext.Current.Trace.Write("DVUser.get", "return Session[_DVUser]");
            return (DVBLL.DVUser)HttpContext.Current.Session[_DVUser];

        }

        /// <summary>
        /// The getter always goes through GetDVUser without query mode, so a plain read may create
        /// the user or redirect. The setter stores the value as is, and assigning null logs the
        /// user out of the session without releasing license or locks.
        /// </summary>
        public static DVBLL.DVUser DVUser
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
                // A session with no stored state reports Init instead of failing on the unboxing
                // cast below.
                if (HttpContext.Current.Session[_DVNavMenuState] == null)
                {
                    HttpContext.Current.Trace.Write("NavMenuState.get", "return DVNavMenuState.Init");
                    return DVNavMenuState.Init;
                }
                HttpContext.Current.Trace.Write("NavMenuState.get", "return Session[_DVNavMenuState]");
                return (DVNavMenuState)HttpContext.Current.Session[_DVNavMenuState];
            }
            set
            {
                HttpContext.Current.Session[_DVNavMenuState] = value;
            }
        }

        /// <summary>
        /// A missing entry reads as null, and assigning null clears the entry.
        /// </summary>
        public static string MenuAlias
        {
            get { return (string)HttpContext.Current.Session[_MenuAlias]; }
            set { HttpContext.Current.Session[_MenuAlias] = value; }
        }
        public static string LeoCnxID
        {
            get { return (string)HttpContext.Current.Session[_LeoCnxID]; }
            set { HttpContext.Current.Session[_LeoCnxID] = value; }
        }

        public static DWMenuItems.MenuLinkList GridItems
        {
            get { return (DWMenuItems.MenuLinkList)HttpContext.Current.Session[_DVDS]; }
            set { HttpContext.Current.Session[_DVDS] = value; }
        }

        public static string ViewContentToDisplay
        {
            // Unlike the other accessors, this one tolerates a null Session: it returns null on
            // read and silently ignores writes.
            get { return (HttpContext.Current.Session != null) ? (string)HttpContext.Current.Session[_ViewContentToDisplay] : null; }
            set { if (HttpContext.Current.Session != null) HttpContext.Current.Session[_ViewContentToDisplay] = value; }
        }

        //////////////////////////////////
        #region -------- utils functions
        public static DWMenuItems.MenuLink GetHomeRootLink(string t)
        {
            DWMenuItems.MenuLink theLink = new DWMenuItems.MenuLink
            {
                Text = Resources.Resources.GLOBAL_HomePage,
                URL = "~/Home.aspx",
                target = t,
                AwesomeIco = "fa-home"
            };
            return theLink;
        }

        /// <summary>
        /// Same as GetHomeRootLink but without the icon name.
        /// </summary>
        public static DWMenuItems.MenuLink GetHomeRootLink2(string t)
        {
            DWMenuItems.MenuLink theLink = new DWMenuItems.MenuLink
            {
                Text = Resources.Resources.GLOBAL_HomePage,
                URL = "~/Home.aspx",
                target = t
            };
            return theLink;
        }
        public static DWMenuItems.MenuLink GetShedulesLink(string t)
        {
            DWMenuItems.MenuLink theLink = new DWMenuItems.MenuLink
            {
                Text = Resources.Tasks.TASKS_Schedules,
                URL = "~/Tasks/Schedules.aspx",
                target = t
            };

            return theLink;
        }

        public static DWMenuItems.MenuLink GetTasksLink(string t)
        {
            DWMenuItems.MenuLink theLink = new DWMenuItems.MenuLink
            {
                Text = Resources.Tasks.TASKS_Tasks,
                URL = "~/Tasks/Tasks.aspx",
                target = t
            };

            return theLink;
        }

        /// <summary>
        /// Maps the session's navigation section to its landing-page link. For Init, or any state
        /// not listed, the link is returned as the parameterless constructor made it, with no URL,
        /// Text or target assigned.
        /// </summary>
        public static DWMenuItems.MenuLink GetCurrentNavMenuSectionLink(string t)
        {
            DWMenuItems.MenuLink link = new DWMenuItems.MenuLink();

            switch (DWState.NavMenuState)
            {
                case DVNavMenuState.Browse:
                    link.URL = "~/Menus/Menus.aspx";
                    link.Text = Resources.Resources.MENUS_Section_Title;
                    link.target = t;
                    break;
                case DVNavMenuState.Configure:
                    link.URL = "~/Parameters/Parameters.aspx";
                    link.Text = Resources.Resources.PARAMETERS_Section_Title;
                    link.target = t;

                    break;
                case DVNavMenuState.Create:
                    link.URL = "~/Create/Create.aspx";
                    link.Text = Resources.Resources.CREATE_Section_Title;
                    link.target = t;

                    break;
                case DVNavMenuState.Planify:
                    link.URL = "~/Tasks/Planify.aspx";
                    link.Text = Resources.Tasks.TASKS_Section_Title;
                    link.target = t;

                    break;
                case DVNavMenuState.Publish:
                    link.URL = "~/Publish/EditRSS.aspx";
                    link.Text = Resources.Resources.PUBLISH_Section_Title;
                    link.target = t;

                    break;
            }
            return link;
        }

        /// <summary>
        /// The five path parts come from the query string, so the context-only Get and Set
        /// overloads address the same entry whenever the query values match.
        /// </summary>
        private static string BuildPathFromQS(NameValueCollection qs)
        {
            return BuildPath(DVQS.GetMenuAlias(qs), DVQS.GetMenuItemId(qs), DVQS.GetRelativePath(qs), DVQS.GetItemType(qs), DVQS.GetItemName(qs));
        }

        /// <summary>
        /// Joins the parts with slashes in a fixed order; for example m1, 42, a/b, t, x gives
        /// m1/42/a/b/t/x. A null part appends nothing but its slash stays. Slashes inside a part
        /// are kept, so a, b/c and a/b, c with the same later parts give the same key.
        /// </summary>
        private static string BuildPath(string menuAlias, string menuItem, string relPath, string itemType, string itemName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(menuAlias);
            sb.Append("/");
            sb.Append(menuItem);
            sb.Append("/");
            sb.Append(relPath);
            sb.Append("/");
            sb.Append(itemType);
            sb.Append("/");
            sb.Append(itemName);
            return sb.ToString();
        }

        public static DVMenuExeItem GetMenuExeItem(HttpContext context, string Key)
        {
            // The lookup reads HttpContext.Current rather than the context argument, and returns
            // null when no dictionary exists yet in the session or the key is absent.
            CustomDictionary<string, DVMenuExeItem> exeItems = (CustomDictionary<string, DVMenuExeItem>)HttpContext.Current.Session[_DVMenuExeItem];
            if (exeItems == null)
                return null;

            DVMenuExeItem exeItem = null;
            exeItems.TryGetValue(Key, out exeItem);
            return exeItem;
        }

        public static void SetMenuExeItem(HttpContext context, string key, DVMenuExeItem dvMenuExeItem)
        {
            CustomDictionary<string, DVMenuExeItem> exeItems = (CustomDictionary<string, DVMenuExeItem>)HttpContext.Current.Session[_DVMenuExeItem];
            if (exeItems == null)
            {
                // The dictionary is created lazily on the first store and placed in the given
                // context's session. Its holding limit is set only at this point.
                exeItems = new CustomDictionary<string, DVMenuExeItem>();
                exeItems.MaxItemsToHold = 5;
                context.Session[_DVMenuExeItem] = exeItems;
            }
            exeItems.Add(key, dvMenuExeItem);
        }

        public static DVMenuExeItem GetMenuExeItem(HttpContext context, string menuAlias, string menuItem, string relPath, string itemType, string itemName)
        {
            return GetMenuExeItem(context, BuildPath(menuAlias, menuItem, relPath, itemType, itemName));
        }

        public static DVMenuExeItem GetMenuExeItem(HttpContext context)
        {
            return GetMenuExeItem(context, BuildPathFromQS(context.Request.QueryString));
        }

        public static void SetMenuExeItem(HttpContext context, DVMenuExeItem dvMenuExeItem)
        {
            SetMenuExeItem(context, BuildPathFromQS(context.Request.QueryString), dvMenuExeItem);
        }
        #endregion

        // used when user reloads Scheduler page agter creating a new task
        public static string DVLastTreeTaskItem
        {
            get { return (string)HttpContext.Current.Session[_DVLastTreeTaskItem]; }
            set { HttpContext.Current.Session[_DVLastTreeTaskItem] = value; }
        }

        // used when user reloads Scheduler page agter creating a new task
        public static string DVTaskName
        {
            get { return (string)HttpContext.Current.Session[_DVTaskName]; }
            set { HttpContext.Current.Session[_DVTaskName] = value; }
        }

        public static string DVScheduleName
        {
            get { return (string)HttpContext.Current.Session[_DVScheduleName]; }
            set { HttpContext.Current.Session[_DVScheduleName] = value; }
        }

        // because report output (xls has many formats (xls, xlsdatafixed, xlsdataformated...)) we must use
        // a session variable to get the export output choosed by the user in Outputs Parameters page (Report.aspx)
        public static DWOutputFormat GetOutputFormat(StateBag bag)
        {
            // The StateBag overloads keep the format per page view, apart from the session copy. A
            // missing entry reads as DWOutputFormat.None rather than failing the cast.
            return bag[_OutputFormat] == null ? DWOutputFormat.None : (DWOutputFormat)bag[_OutputFormat];
        }

        public static void SetOutputFormat(StateBag bag, DWOutputFormat f)
        {
            bag[_OutputFormat] = f;
        }

        /// <summary>
        /// Returns null until a dictionary has been stored; no default is created here.
        /// </summary>
        public static Dictionary<string, string> OutputDefaultTopics
        {
            // list of topic for every output types
            get { return (Dictionary<string, string>)HttpContext.Current.Session[_OutputDefaultTopics]; }
            set { HttpContext.Current.Session[_OutputDefaultTopics] = value; }
        }

        // because report output (xls has many formats (xls, xlsdatafixed, xlsdataformated...)) we must use
        // a session variable to get the export output choosed by the user in Outputs Parameters page (Report.aspx)
        public static DWOutputFormat GetOutputFormat()
        {
            // A missing entry reads as None, so callers can tell that no choice was stored from an
            // actual format.
            return HttpContext.Current.Session[_OutputFormat] == null ? DWOutputFormat.None : (DWOutputFormat)HttpContext.Current.Session[_OutputFormat];
        }

        public static void SetOutputFormat(DWOutputFormat f)
        {
            HttpContext.Current.Session[_OutputFormat] = f;
        }

        // need when user selected DigitalInk output
        public static string GetOutputFormatOthers()
        {
            // Returns null when nothing is stored, the same result a direct cast would give.
            return (HttpContext.Current.Session[_OutputFormatOthers] != null) ? (string)HttpContext.Current.Session[_OutputFormatOthers] : null;
        }

        public static void SetOutputFormatOthers(string s)
        {
            HttpContext.Current.Session[_OutputFormatOthers] = s;
        }

        public static void SetOutputFormatOthers(StateBag bag, string s)
        {
            bag[_OutputFormatOthers] = s;
        }

        public static string GetOutputFormatOthers(StateBag bag)
        {
            // Casts directly, and a missing entry gives null, matching the session getter.
            return (string)bag[_OutputFormatOthers];
        }

        // used when gena ise multi-output (Roambi) if same xls would be produce in the same session 
        // or one by output (or by task schedule in the future...)
        public static bool GetRoambiAllViewsInSameSheet()
        {
            // Defaults to true when never set, so all views share one sheet unless a page has
            // stored false.
            return HttpContext.Current.Session[_RoambiAllViewsInSameSheet] == null ? true : (bool)HttpContext.Current.Session[_RoambiAllViewsInSameSheet];
        }

        public static void SetRoambiAllViewsInSameSheet(bool b)
        {
            HttpContext.Current.Session[_RoambiAllViewsInSameSheet] = b;
        }

        // used with excel join option
        public static string GetRoambiSheetDest()
        {
            // Returns null when no sheet destination has been stored.
            return (HttpContext.Current.Session[_RoambiSheetDest] != null) ? (string)HttpContext.Current.Session[_RoambiSheetDest] : null;
        }

        public static void SetRoambiSheetDest(string s)
        {
            HttpContext.Current.Session[_RoambiSheetDest] = s;
        }

        // used with excel join option
        public static string GetRoambiCellDest()
        {
            // Returns null when no cell destination has been stored.
            return (HttpContext.Current.Session[_RoambiCellDest] != null) ? (string)HttpContext.Current.Session[_RoambiCellDest] : null;
        }

        public static void SetRoambiCellDest(string s)
        {
            HttpContext.Current.Session[_RoambiCellDest] = s;
        }

        /// <summary>
        /// Null until first set in the session.
        /// </summary>
        public static string LastDirDestExportTask
        {
            get { return (string)HttpContext.Current.Session[_LastDirDestExportTask]; }
            set { HttpContext.Current.Session[_LastDirDestExportTask] = value; }
        }

        public static DVAlerts DVStockAlerts
        {
            set { HttpContext.Current.Session[_DVStockAlerts] = value; }
            get
            {
                if (HttpContext.Current.Session[_DVStockAlerts] == null)
                {
                    DVAlerts theAlerts = new DVAlerts();
                    // The alerts are loaded once, in the culture of the request that first reads
                    // them, and stored through the setter. Later reads in the session return that
                    // same instance even if the culture changes.
                    theAlerts.LoadAlerts(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                    DVStockAlerts = theAlerts;
                    return theAlerts;
                }
                else
                    return (DVAlerts)HttpContext.Current.Session[_DVStockAlerts];
            }
        }

        // remembers the first IsNewSession value seen for the session
        public static bool GetMyIsNewSession(HttpSessionState session)
        {
            // Captures IsNewSession on the first call and returns the stored value afterwards.
            // IsNewSession itself turns false on later requests, but a session first checked on
            // its opening request keeps reporting true. The key is a literal rather than one of
            // the fields above.
            object isNew = session["MyIsNewSession"];
            if (isNew == null)
            {
                SetMyIsNewSession(session, session.IsNewSession);
                return session.IsNewSession;
            }
            return (bool)isNew;
        }

        private static void SetMyIsNewSession(HttpSessionState session, bool value)
        {
            session["MyIsNewSession"] = value;
        }

        /// <summary>
        /// The setter overrides the captured value; storing false makes later reads stop reporting
        /// a new session.
        /// </summary>
        public static bool MyIsNewSession
        {
            get { return GetMyIsNewSession(HttpContext.Current.Session); }
            set { SetMyIsNewSession(HttpContext.Current.Session, value); }
        }

        //////////////////////////////////
        #region -------- calendar stuff
        // CalendarFolder refresh are performed by : DefaultContent, CalendarFolder, OutputParams, SecureProperties
        public static DVCalendarFolderContent GetCalendarFolderContent(DVMenuSharedFolderItem dvMenuSharedFolderItem, string relPath, bool bReload)
        {
            // Only one calendar folder content is kept per session. It is reused while the menu
            // alias, item id, physical path and relative path all match the cached one, and
            // opening any other folder replaces it.
            DVCalendarFolderContent dvCalendarFolderContent = (DVCalendarFolderContent)HttpContext.Current.Session[_CalendarFolderFolderContent];

            if (bReload ||                                                                              // forced reload...
                (dvCalendarFolderContent == null) ||                                                    // if not already perform a calendar folder operation in this session...
                (dvCalendarFolderContent.MenuID != dvMenuSharedFolderItem.Menu.Alias) ||               // if not the same menu...
                (dvCalendarFolderContent.MenuItemID != dvMenuSharedFolderItem.Id) ||                   // if not the same menu item...
                (dvCalendarFolderContent.PhysicalPath != dvMenuSharedFolderItem.PhysicalPath) ||       // if not the same physical path...
                (dvCalendarFolderContent.RelativePath != relPath))                                      // if not the same relative path
            {
                // Loading passes the DVUser property, so a reload may create the session user or
                // redirect exactly as GetDVUser does.
                dvCalendarFolderContent = dvMenuSharedFolderItem.GetXMLContentAsCalendar(DVUser, relPath);
                SetCalendarFolderFolderContent(dvCalendarFolderContent);
            }
            return dvCalendarFolderContent;
        }

        public static void SetCalendarFolderFolderContent(DVCalendarFolderContent dvCalFolderContent)
        {
            HttpContext.Current.Session[_CalendarFolderFolderContent] = dvCalFolderContent;
        }
        #endregion

        //////////////////////////////////
        #region -------- start of DDI objects management
        public static DVDDIPathsManager GetDDIPathsManagerForBrowsing()
        {
            // The manager is created on the first request for it and kept for the whole session,
            // so every page in that session gets the same instance.
            if (HttpContext.Current.Session[_DDIPathsManagerForBrowsing] == null)
                HttpContext.Current.Session[_DDIPathsManagerForBrowsing] = new DVDDIPathsManager();
            return (DVDDIPathsManager)HttpContext.Current.Session[_DDIPathsManagerForBrowsing];
        }
        #endregion
    }
}
