/*
 * Builds the administrator-only security management page and serves the page methods its client
 * script calls. OnPreInit rejects non-administrators with 403 before anything else runs. On the
 * first request, Page_Load builds the nav bar, enables page methods on the master's ScriptManager,
 * and emits one startup block of script tags. Those tags set global JavaScript variables holding
 * group and user IDs, secured datasource aliases, DDI and rights details, menus, property type
 * labels, a device flag and localized strings; four repeaters are then bound. Most static
 * WebMethods forward to DWSecure, DWSecureProperty, FileManager or the browsing DDI paths manager,
 * and rethrow any exception as a server-fault SoapException so the client gets the message.
 * SetSecureLock takes the section lock, and UpdateSecureLock retakes it only while the current
 * user still holds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DVBLL;
using DVWEB;
using DVWEB.DWMenuItems;
using System.Web.Services.Protocols;
using System.Web.Services;
using Newtonsoft.Json;
using ZalviRo.Driver.Interop.Secure;
using System.Globalization;
using System.Resources;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Security.Cryptography;

public partial class DVWEB_Secure_Secure : System.Web.UI.Page {
    /// <summary>
    /// Not a WebMethod and has no try/catch, so exceptions from the paths manager reach the caller
    /// unchanged rather than as a SoapException.
    /// </summary>
    public static bool IsDDICnxDefinedForBrowsing(string ddiAlias) {
        DVDDIPathsManager ddci = DWState.GetDDIPathsManagerForBrowsing();
        return ddci.IsDDDICnxDefined(ddiAlias);

    }// IsDDICnxDefinedForBrowsing()

    /// <summary>
    /// Opens the connection for the alias with the given credentials on the browsing paths manager
    /// from DWState. On failure only the message is carried into the SOAP fault; the original
    /// exception is not attached as inner.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static void OpenDDICnxForBrowsing(string alias, string user, string pwd) {
        try {
            DVDDIPathsManager ddci = DWState.GetDDIPathsManagerForBrowsing();
            ddci.OpenDDDICnx(alias, user, pwd);
        }
        catch (Exception ex) {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }// OpenDDICnxForBrowsing()

    /// <summary>
    /// Builds the last nav bar entry for the current absolute path, with a _self target. Its Text,
    /// the localized section title, also becomes the page title in Page_Load.
    /// </summary>
    private DWMenuItems.MenuLink GetCurrentPageLink() {
        return new DWMenuItems.MenuLink {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Secure.SecureSectionTitle,
            target = "_self"
        };
    }// GetCurrentPageLink()

    /// <summary>
    /// Lists the items under ddiPath for the given alias on the same browsing paths manager that
    /// OpenDDICnxForBrowsing uses.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static List<DVDDIPathItem> GetDDIPathTables(string alias, string ddiPath) {
        try {
            // A blank or whitespace-only path is treated as "*": for example "  " trims to "",
            // whose length is 0. A null path throws at Trim, and the catch below turns that into a
            // SoapException.
            if( ddiPath.Trim().Length == 0 )
                ddiPath = "*";

            DVDDIPathsManager ddci = DWState.GetDDIPathsManagerForBrowsing();
            return ddci.GetDDIPathItems(alias, ddiPath);
        }
        catch (Exception ex) {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }// GetDDIPathTables()

    /// <summary>
    /// The administrator check comes first, so a forbidden request fails with HttpException 403
    /// before any theme or page work happens.
    /// </summary>
    protected override void OnPreInit(EventArgs e) {
        // Check if the user is an administrator
        if( DWState.DVUser.IsAdministrator == false ) {
            throw new HttpException((int)System.Net.HttpStatusCode.Forbidden, Resources.Resources.PageForbidden);
        }

        // ASP.NET only accepts Page.Theme assignments during PreInit, which is why the cookie
        // theme is applied here and not in Page_Load.
        Page.Theme = DWCookie.Theme;

    }// OnPreInit()

    /// <summary>
    /// ASP.NET calls this before Page_Load, which later reads localized Resources strings and
    /// CurrentUICulture.
    /// </summary>
    protected override void InitializeCulture() {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    /// <summary>
    /// On a postback only Global.ManageNewSession runs. The nav bar, script block and repeaters are
    /// rebuilt only on the initial GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e) {
        if( IsPostBack == true ) {
            Global.ManageNewSession(Session, Response);
            return;
        }

        // Initialize the navbar
        List<DWMenuItems.MenuLink> menu_elts = new List<DWMenuItems.MenuLink> {
            DWState.GetHomeRootLink(""),
            DWState.GetCurrentNavMenuSectionLink(""),
            GetCurrentPageLink()
        };

        // Select is lazy, so DataBind and Last() below each enumerate it and create new NavBarItem
        // objects. Last() yields the third link, which is the one from GetCurrentPageLink.
        IEnumerable<NavBarItem<string, string, string>> enumerable =  menu_elts.Select(lnk
                                                                                => new NavBarItem<string, string, string>(lnk.Text, lnk.URL, lnk.target));
        ctrlNavBar.DataSource = enumerable;
        ctrlNavBar.DataBind();

        Page.Title = DWDisplay.BuildPageTitle(enumerable.Last().Text);

        // Enable the Script Manager
        ScriptManager oMaster = (ScriptManager)Master.FindControl("ScriptManager1");
        // Page methods must be enabled so client script can call the static [WebMethod] members of
        // this page.
        oMaster.EnablePageMethods = true;

        // The whole script block is built and registered inside this check. It is skipped when a
        // startup script under the tested key is already registered.
        if( Page.ClientScript.IsStartupScriptRegistered("ZalviRoSecureMgt") == false ) {
            // Using String Builder
            StringBuilder sb = new StringBuilder();


            // Each value goes in its own script element that assigns a global variable. This one
            // becomes the literal true or false depending on whether the user authenticates in
            // Windows mode.
            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n var _windowsAuthMode = ");
            sb.Append(DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows ? "true" : "false");
            sb.Append(";\n</script>");

            // Get the groups list
            List<SecureGroup> groups_lst = DWSecure.GetSecureGroupItems(DWState.DVUser.Company);
            // Only the group IDs are sent to the client, as a JSON array. JArray.ToString produces
            // JSON text, which is also valid JavaScript literal syntax.
            JArray oGroups = new JArray();

            foreach( SecureGroup group in groups_lst ) {
                oGroups.Add(group.GroupID);
            }

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroSecureGroups = ");
            sb.Append(oGroups.ToString());
            sb.Append(";\n</script>");

            // Same thing for users
            List<SecureUser> users_lst = DWSecure.GetSecureUserItems(DWState.DVUser.Company);
            // Same pattern as groups: a JSON array holding only the user IDs.
            JArray oUsers = new JArray();

            foreach( SecureUser user in users_lst ) {
                oUsers.Add(user.UserID);
            }

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroSecureUsers = ");
            sb.Append(oUsers.ToString());
            sb.Append(";\n</script>");

            // Now building the array of DDIS Aliases (to check for uniqueness)
            List<String> ddi_lst = DWSecure.GetAllSecuredDatasources(DWState.DVUser.Company);
            // Every secured datasource alias for the company, sent so the client can check that an
            // alias is unique.
            JArray oDDis = new JArray();

            foreach( string ddiAlias in ddi_lst ) {
                oDDis.Add(ddiAlias);
            }

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroSecuredDDIs = ");
            sb.Append(oDDis.ToString());
            sb.Append(";\n</script>");

            // The AD user and group attribute lists are emitted only in Windows auth mode. In
            // other modes this block never assigns g_AllADUserAttr or g_AllADGroupAttr.
            if( DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows ) { 
                // Send attributes for AD User picker
                List<string> oAttributes = Global.GetListADUserAttributes();

                JArray oADUserAttr = new JArray();

                foreach( string sAttr in oAttributes ) {
                    oADUserAttr.Add(sAttr);
                }

                sb.Append("<script type=\"text/javascript\"");
                sb.Append(">\n g_AllADUserAttr = ");
                sb.Append(oADUserAttr.ToString());
                sb.Append(";\n</script>");

                // Same Thing for AD groups
                oAttributes = Global.GetListADGroupAttributes();

                JArray oADGroupAttr = new JArray();

                foreach( string sAttr in oAttributes ) {
                    oADGroupAttr.Add(sAttr);
                }

                sb.Append("<script type=\"text/javascript\"");
                sb.Append(">\n g_AllADGroupAttr = ");
                sb.Append(oADGroupAttr.ToString());
                sb.Append(";\n</script>");
            }

            // Get the ddis infos
            Dictionary<string, SecureDDI> oDDIs = new Dictionary<string, SecureDDI>();

            // The dictionary is keyed by DDIAlias, so JsonConvert writes a JSON object whose
            // property names are the aliases. Two entries with the same alias make Dictionary.Add
            // throw, and that exception is not caught here.
            List<SecureDDI> secureDDis = DWSecure.GetSecureDDIs(DWState.DVUser.Company);

            foreach( SecureDDI oDDI in secureDDis ) {
                oDDIs.Add(oDDI.DDIAlias, oDDI);
            }
            string sValue = JsonConvert.SerializeObject(oDDIs);

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroDDIsInfos = ");
            sb.Append(sValue);
            sb.Append(";\n</script>");

            // Get the menus informations
            List<SecureMenu> menu_item = DWSecure.GetSecureMenus(DWState.DVUser.Company);

            // Only the menu aliases go to the client; GetAllMenus returns the same projection
            // later on demand.
            JArray oMenu = new JArray();
            foreach( SecureMenu menusDef in menu_item ) {
                oMenu.Add(menusDef.MenuAlias);
            }

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroMenus = ");
            sb.Append(oMenu.ToString());
            sb.Append(";\n</script>");

            // Get the list of properties types
            JArray oPropTypes = new JArray();
            // Labels are added in enum order for the values 0 through 5 cast to DWPropertyType, so
            // array index n holds the label of (DWPropertyType)n. CheckPropValue uses the same
            // int-to-enum cast.
            for( int nPropType = 0; nPropType < 6; nPropType++ ) {
                oPropTypes.Add(DWSecureProperty.GetLabelPropertyType((DWPropertyType)nPropType));
            }
            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroPropTypeLabels = ");
            sb.Append(oPropTypes.ToString());
            sb.Append(";\n</script>");

            // Get the list of rights infos
            Dictionary<string, SecureRightInfos> oRightsInfos = new Dictionary<string, SecureRightInfos>();

            // Keyed by Name, with the same duplicate-key behaviour as the DDI dictionary above.
            List<SecureRightInfos> oRights = DWSecure.GetSecureRightsInfos(DWState.DVUser.Company);

            foreach( SecureRightInfos oInfo in oRights ) {
                oRightsInfos.Add(oInfo.Name, oInfo);
            }
            sValue = JsonConvert.SerializeObject(oRightsInfos);

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroRightsInfos = ");
            sb.Append(sValue);
            sb.Append(";\n</script>");

            // Giving to the client side the information if it is an mobile or desktop device
            bool bIsHandledDevice = Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);
            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _isHandledDevice = ");
            sb.Append(bIsHandledDevice ? "true" : "false");
            sb.Append(";\n</script>");

            // Get the resources that are needed by the Secure section
            ResourceSet resourceSet = Resources.Secure.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);

            // Serializing into JSON format
            Dictionary<String, String> oListResources = new Dictionary<string, string>();
            foreach( DictionaryEntry oEntry in resourceSet ) {
                // The indexer is used instead of Add, so a repeated key overwrites instead of
                // throwing. Non-string resource values are sent as their ToString text.
                oListResources[oEntry.Key.ToString()] = oEntry.Value.ToString();
            }

            sValue = JsonConvert.SerializeObject(oListResources);

            sb.Append("<script type=\"text/javascript\"");
            sb.Append(">\n _zalviroSecureRes = ");
            sb.Append(sValue);
            sb.Append(";\n</script>");

            // The three-argument RegisterStartupScript overload does not add script tags itself,
            // which is why every fragment above includes its own script element.
            Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoSecureGroups", sb.ToString());
        }

        // Get the users list
        rptSecureUsers.DataSource = DWSecure.GetSecureUserItems(DWState.DVUser.Company);
        // The users list is fetched again here, separately from the list used for the script
        // block.
        rptSecureUsers.DataBind();

        // Get the groups list
        rptSecureGroups.DataSource = DWSecure.GetSecureGroupItems(DWState.DVUser.Company);
        rptSecureGroups.DataBind();

        // Get the properties list
        rptSecureProperties.DataSource = DWSecureProperty.GetAllProperties(DWState.DVUser.Company);
        rptSecureProperties.DataBind();

        // Get the menus list
        rptSecureMenus.DataSource = DWSecure.GetSecureMenus(DWState.DVUser.Company);
        rptSecureMenus.DataBind();
    }

    /// <summary>
    /// Passes the company and the localized NewUser resource string to DWSecure and returns the
    /// SecureUserInfos it builds.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static SecureUserInfos GetNewUserInfos(string company) {
        try {
            SecureUserInfos new_user = DWSecure.GetNewUserInfos(company, Resources.Secure.NewUser);

            return new_user;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    // GetUserInfos()
    [WebMethod(EnableSession = true)]
    public static SecureUserInfos GetUserInfos(string company, string username) {
        try {
            // Uses the company supplied by the client, not the session user's company as Page_Load
            // does.
            SecureUserInfos theUser = DWSecure.GetUserInfos(company, username);
            return theUser;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    // delete a user
    [WebMethod(EnableSession = true)]
    public static bool DeleteUserItem(string company, string username) {
        try {
            // Returns whatever success flag DWSecure.DeleteUser reports. Failures become SOAP
            // faults rather than false.
            return DWSecure.DeleteUser(company, username);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    // delete a group
    [WebMethod(EnableSession = true)]
    public static bool DeleteGroupItem(string company, string groupname) {
        try {
            // Same pattern as DeleteUserItem, for a group name.
            return DWSecure.DeleteGroup(company, groupname);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    // return user infos
    [WebMethod(EnableSession = true)]
    public static SecureUser GetUserDisplayInfos(string company, string username) {
        try {
            SecureUser userInfos = DWSecure.GetUserDisplayInfos(company, username);
            return userInfos;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static string CheckPropValue(string value, int type) {
        try {
            // The int is cast to DWPropertyType without a range check, because a C# enum cast
            // accepts any int value.
            return DWSecureProperty.GetDisplayValue(value, (DWPropertyType)type);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static string GetPropDateISO(string value) {
        try {
            // Returns the ISO date string DWSecureProperty produces from value. Any failure
            // becomes a SOAP fault.
            return DWSecureProperty.GetDateISO(value);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    // returns navigation groups menus
    [WebMethod(EnableSession = true)]
    public static List<IZalviRoMenu> GetMenusGroups(string company, List<string> groups) {
        try {
            // Collects the menus for the whole list of groups given in a single call.
            List<IZalviRoMenu> menus = DWSecure.GetSecureGroupsMenus(company, groups);

            return menus;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static List<string> GetWindowsUserGroups(string user) {
        try {
            // Unlike its neighbours, this method takes the company from the session user.
            // EnableSession = true gives the static method access to session state during the
            // call.
            List<string> results = DWSecure.GetWindowsUserGroups(DWState.DVUser.Company, user);
            return results;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static SecureGroupInfos GetGroupInfos(string company, string groupname) {
        try {
            SecureGroupInfos groupInfos = DWSecure.GetGroupInfos(company, groupname);
            return groupInfos;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static List<string> GetMenusGroup(string company, string group) {
        try {
            // Single-group counterpart of GetMenusGroups, returning menu names as strings.
            List<string> menus = DWSecure.GetGroupMenus(company, group);
            return menus;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static void UpdateUserInfos(string company, string username, SecureUserInfos userInfos, bool bNewUser, bool bCloneUser) {
        try {
            // The bNewUser and bCloneUser flags are passed through unchanged; DWSecure decides how
            // they combine.
            DWSecure.UpdateUserInfos(company, username, userInfos, bNewUser, bCloneUser);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static void UpdateGroupInfos(string company, string groupname, SecureGroupInfos groupInfos, bool bNewGroup) {
        try {
            // Same pass-through shape as UpdateUserInfos, with a single bNewGroup flag.
            DWSecure.UpdateGroupInfos(company, groupname, groupInfos, bNewGroup);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static SecureGroup GetGroupDisplayInfos(string company, string groupname) {
        try {
            SecureGroup groupInfos = DWSecure.GetGroupDisplayInfos(company, groupname);
            return groupInfos;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static SecureGroupInfos GetNewGroupInfos(string company) {
        try {
            // Passes the localized NewGroup resource string, in the same way GetNewUserInfos
            // passes NewUser.
            SecureGroupInfos new_group = DWSecure.GetNewGroupInfos(company, Resources.Secure.NewGroup);

            return new_group;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static SecureProperty GetPropertyInfos(string company, string propName) {
        try {
            SecureProperty propValue = DWSecureProperty.GetPropertyInfos(company, propName);
            return propValue;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static bool DeletePropItem(string company, string propName) {
        try {
            // Returns DWSecureProperty's success flag. Exceptions are turned into SOAP faults.
            return DWSecureProperty.DeleteProperty(company, propName);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static void UpdatePropInfos(string company, string propName, SecureProperty propInfos, bool bNewProp) {
        try {
            // bNewProp is forwarded to tell DWSecureProperty whether this is an insert or an
            // update of propName.
            DWSecureProperty.UpdatePropertyInfos(company, propName, propInfos, bNewProp);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static SecureProperty GetPropertyDisplayInfos(string company, string propName) {
        try {
            SecureProperty propValue = DWSecureProperty.GetPropertyDisplayInfos(company, propName);
            return propValue;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static SecureProperty GetNewPropInfos(string company) {
        try {
            // Uses the localized NewProperty resource string, as the other GetNew methods do.
            SecureProperty newProp = DWSecureProperty.GetNewPropInfos(company, Resources.Secure.NewProperty);

            return newProp;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static int UpdateMenuInfos(string company, int menuID, string menuName, string menuPath, bool bNewMenu) {
        try {
            // The incoming menuID is overwritten with the value DWSecure returns, and that value
            // is what the client receives.
            menuID = DWSecure.UpdateMenuInfos(company, menuID, menuName, menuPath, bNewMenu);

            return menuID;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static List<string> GetAllMenus(string company) {
        try {
            // Reloads the menus and projects them to their aliases, giving the same data as
            // _zalviroMenus but current at call time.
            List<string> lst = DWSecure.GetSecureMenus(company).Select(x => x.MenuAlias).ToList();

            return lst;
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static void DeleteMenu(string company, int menuID) {
        try {
            // Removes the menu by its numeric ID. The method returns nothing, so success is only
            // signalled by the absence of a SOAP fault.
            DWSecure.DeleteMenu(company, menuID);
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode);
        }
    }

    [WebMethod(EnableSession = true)]
    public static ZalviRoFolderContent GetFolderContent(string path, string extension, bool bOnlyFolders) {
        try {
            return FileManager.GetFolderContent(path, extension, bOnlyFolders);
        }
        catch(Exception oEx) {
            // Unlike most wrappers here, the original exception is attached as the inner exception
            // of the SoapException.
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode, oEx);
        }
    }

    [WebMethod(EnableSession = true)]
    public static void SetSecureLock() {
        try {
            string sLockOwner;
            // When the lock cannot be taken, TryLockSecure reports the current owner through
            // sLockOwner.
            if( DWSecure.TryLockSecure(out sLockOwner) == false ) {
                // get the secure section lock owner
                string sErrorText;
                // The owner value "__zalviroSecureApp" gets the access-denied message. Any other
                // owner is formatted into the locked message.
                if( sLockOwner == "__zalviroSecureApp" ) {
                    sErrorText = Resources.Secure.ErrDBSecureAccessdenied;
                }
                else {
                    sErrorText = string.Format(Resources.Secure.ErrDBSecureLocked, sLockOwner);
                }
                // This exception is caught by the catch below and rewrapped, so the client
                // receives sErrorText as the SOAP fault message.
                throw new Exception(sErrorText);
            }
        }
        catch(Exception oEx) {
            throw new SoapException(oEx.Message, SoapException.ServerFaultCode, oEx);
        }
    }

	[WebMethod(EnableSession = true)]
	public static void UpdateSecureLock() {
		// The ownership check runs before the lock is retaken, so a lost lock is reported with the
		// disconnect message instead of being quietly reacquired. This SoapException is thrown
		// directly, without a try/catch.
		if (!DWSecure.IsSecureLockedByUser()) {
            throw new SoapException(Resources.Secure.ErrDBSecureDisconnect, SoapException.ServerFaultCode);
        }
		// Reuses SetSecureLock to retake the lock, so its locked and access-denied faults can
		// still reach the caller.
		SetSecureLock();
	}

}// class DVWEB_Secure_Secure
