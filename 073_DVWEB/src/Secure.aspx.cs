/*
 * Runs the administrators' security management page. On the first request it checks that the
 * caller is an administrator and builds a three-link navigation bar. It then writes the company's
 * groups, users, secured datasources, menus, rights, property type labels and localized strings
 * into global JavaScript variables, and binds four repeaters. After that the browser works through
 * the static page methods, which pass straight to DWSecure, DWSecureProperty, FileManager or the
 * browsing path manager held by DWState. Every page method reports failures to its caller as a
 * SoapException server fault, and the ones that update or delete users, groups, properties and
 * menus first require the session user to be an administrator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using ZalviRo.Secure.UserManagement;
using DVWEB;
using System.Web.Services.Protocols;
using ZalviRo.Configuration;
using ZalviRo.Web.Protocol;
using ZalviRo.Driver.Interop.Secure;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Globalization;
using System.Web.Configuration;
using ZalviRo.Net;
using DVBLL;
using ZalviRo.Security.Cryptography;
using ZalviRo.Web.UI;

public partial class DVWEB_Secure_Secure : System.Web.UI.Page
{
    /// <summary>
    /// Builds the last breadcrumb entry from the request's AbsolutePath, so any query string is
    /// left out, and opens it in the same window.
    /// </summary>
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink { URL = Request.Url.AbsolutePath, Text = Resources.Secure.SecureSectionTitle, target = "_self" };
    }

    /// <summary>
    /// Rejects a non-administrator with an HttpException carrying status 403 before the theme is
    /// set or any data is read. The theme from DWCookie has to be assigned here, because ASP.NET
    /// only accepts Page.Theme during PreInit.
    /// </summary>
    protected override void OnPreInit(EventArgs e)
    {
        if (!DWState.DVUser.IsAdministrator)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }

        Page.Theme = DWCookie.Theme;
    }

    /// <summary>
    /// Hands culture setup to DWWebInfo before the base step; the localized strings read later in
    /// the request, including the resource set sent to the browser, depend on the UI culture in
    /// force here.
    /// </summary>
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // On a postback the page only lets Global.ManageNewSession act on the session and response
        // and then returns, so the navigation bar, startup scripts and repeaters are built only on
        // the first GET.
        if (IsPostBack)
        {
            DVWEB.Global.ManageNewSession(Session, Response);
            return;
        }

        // Breadcrumb order is home root, then the current navigation section, then this page; both
        // DWState helpers receive an empty string.
        var lstLinks = new List<DWMenuItems.MenuLink> { DVWEB.DWState.GetHomeRootLink(""), DVWEB.DWState.GetCurrentNavMenuSectionLink(""), GetCurrentPageLink() };

        // Projects each link to an anonymous type with Text, URL and target for the nav bar to
        // bind to. The query is deferred, so DataBind and Last below each enumerate it again.
        var dsItems = from lnk in lstLinks select new { lnk.Text, lnk.URL, lnk.target };

        ctrlNavBar.DataSource = dsItems;
        ctrlNavBar.DataBind();

        // Last() yields this page's own link, so the title is built from the secure section title.
        Page.Title = DVWEB.DWDisplay.BuildPageTitle(dsItems.Last().Text);

       ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

        // Builds one string of consecutive script elements, each assigning one global variable,
        // and registers it as a single startup script at the end.
        if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoSecureMgt"))
        {
            StringBuilder sbJS = new StringBuilder(); 
            sbJS.Append("<script type=\"text/javascript\"");

            sbJS.Append(">\n var _windowsAuthMode = ");
            // Emitted as a bare JavaScript true or false literal, not as a quoted string.
            sbJS.Append(DVWEB.DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows ? "true" : "false");
            sbJS.Append(";\n</script>");

            // Only the GroupID of each group is sent to the browser, collected into a JSON array.
            var grps = DVWEB.DWSecure.GetSecureGroupItems(DVWEB.DWState.DVUser.Company);
            JArray jinfos = new JArray();
            foreach (DVWEB.SecureGroup grp in grps)
            {
                jinfos.Add(grp.GroupID);
            }
            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroSecureGroups = ");
            sbJS.Append(jinfos.ToString());
            sbJS.Append(";\n</script>");

            var usrs = DVWEB.DWSecure.GetSecureUserItems(DVWEB.DWState.DVUser.Company);
            jinfos = new JArray();
            foreach (DVWEB.SecureUser usr in usrs)
            {
                jinfos.Add(usr.UserID);
            }
            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroSecureUsers = ");
            sbJS.Append(jinfos.ToString());
            sbJS.Append(";\n</script>");

            // Secured datasource names arrive as strings and are copied into the JSON array
            // unchanged.
            var ddis = DVWEB.DWSecure.GetAllSecuredDatasources(DVWEB.DWState.DVUser.Company);
            jinfos = new JArray();
            foreach (string ddi in ddis)
            {
                jinfos.Add(ddi);
            }
            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroSecuredDDIs = ");
            sbJS.Append(jinfos.ToString());
            sbJS.Append(";\n</script>");

            // The AD user and group attribute name lists are written only in Windows
            // authentication mode, so this page assigns g_AllADUserAttr and g_AllADGroupAttr in
            // that mode alone.
            if (DVWEB.DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows)
            {
                var adAttrs = DVWEB.Global.GetListADUserAttributes();
                JArray jAdAttrs = new JArray();
                foreach (string name in adAttrs)
                {
                    jAdAttrs.Add(name);
                }
                sbJS.Append("<script type=\"text/javascript\"");
                sbJS.Append(">\n g_AllADUserAttr = ");
                sbJS.Append(jAdAttrs.ToString());
                sbJS.Append(";\n</script>");

                var adAttrsG = DVWEB.Global.GetListADGroupAttributes();
                JArray jAdAttrsG = new JArray();
                foreach (string name in adAttrsG)
                {
                    jAdAttrsG.Add(name);
                }
                sbJS.Append("<script type=\"text/javascript\"");
                sbJS.Append(">\n g_AllADGroupAttr = ");
                sbJS.Append(jAdAttrsG.ToString());
                sbJS.Append(";\n</script>");
            }

            var ddias = DVWEB.DWSecure.GetSecureDDIs(DVWEB.DWState.DVUser.Company);
            // Keyed by DDIAlias so the browser can look a datasource up by alias; Add throws on a
            // repeated alias, and that exception ends the page load.
            Dictionary<string, DVWEB.SecureDDI> dicDDIs = new Dictionary<string,DVWEB.SecureDDI>();
            foreach (var item in ddias)
            {
                dicDDIs.Add(item.DDIAlias, item);
            }

            // Json.NET turns the dictionary into a JSON object whose property names are the
            // aliases and whose values are the serialized SecureDDI objects.
            string sDDISInfos = JsonConvert.SerializeObject(dicDDIs);
            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroDDIsInfos = ");
            sbJS.Append(sDDISInfos);
            sbJS.Append(";\n</script>");

            // Only the menu aliases go into this array; the full SecureMenu items are bound to
            // rptSecureMenus further down.
            var menus = DVWEB.DWSecure.GetSecureMenus(DVWEB.DWState.DVUser.Company);
            JArray jMenus = new JArray();
            foreach (DVWEB.SecureMenu item in menus)
            {
                jMenus.Add(item.MenuAlias);
            }

            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroMenus = ");
            sbJS.Append(jMenus.ToString());
            sbJS.Append(";\n</script>");

            JArray jPropTypes = new JArray();
            // Casts 0 through 5 to DWPropertyType and collects each label, so an index in the
            // browser array equals the enum's integer value; for example element 2 holds the label
            // for (DWPropertyType)2. CheckPropValue takes its type as that same integer and casts
            // it back.
            for (int i = 0; i < 6; i++)
            {
                jPropTypes.Add(DWSecureProperty.GetLabelPropertyType((DVWEB.DWPropertyType)i));
            }

            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroPropTypeLabels = ");
            sbJS.Append(jPropTypes.ToString());
            sbJS.Append(";\n</script>");

            var rightsinfos = DVWEB.DWSecure.GetSecureRightsInfos(DVWEB.DWState.DVUser.Company);
            // Keyed by right name; a repeated Name throws from Add, just as a repeated alias does
            // in the DDI dictionary.
            Dictionary<string, DVWEB.SecureRightInfos> dicRightsInfos = new Dictionary<string, DVWEB.SecureRightInfos>();
            foreach (var item in rightsinfos)
            {
                dicRightsInfos.Add(item.Name, item);
            }

            // sDDISInfos is reused for each serialized dictionary, and each value is appended
            // before the next one overwrites it.
            sDDISInfos = JsonConvert.SerializeObject(dicRightsInfos);
            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroRightsInfos = ");
            sbJS.Append(sDDISInfos);
            sbJS.Append(";\n</script>");


            bool bIsHandledDevice = DVWEB.Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);

            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _isHandledDevice = ");
            sbJS.Append(bIsHandledDevice ? "true" : "false");
            sbJS.Append(";\n</script>");


            // With createIfNotExists and tryParents both true, GetResourceSet loads the set when
            // needed and falls back to a parent culture when the current UI culture has no set of
            // its own.
            var res = Resources.Secure.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            Dictionary<string, string> dResStr = new Dictionary<string, string>();
            foreach (DictionaryEntry item in res)
            {

                // Each entry is flattened to a key string and a value string; the indexer
                // assignment makes a repeated key keep the last value instead of throwing.
                dResStr[item.Key.ToString()] = item.Value.ToString();
            }

            sDDISInfos = JsonConvert.SerializeObject(dResStr);
            sbJS.Append("<script type=\"text/javascript\"");
            sbJS.Append(">\n _zalviroSecureRes = ");
            sbJS.Append(sDDISInfos);
            sbJS.Append(";\n</script>");

            // As a startup script, the whole block renders near the end of the form, after the
            // page's controls.
            Page.ClientScript.RegisterStartupScript(Page.GetType() ,"ZalviRoSecureGroups", sbJS.ToString());
        }

        // Each repeater gets a fresh call for its data instead of reusing the lists fetched for
        // the scripts above.
        rptSecureUsers.DataSource = DVWEB.DWSecure.GetSecureUserItems(DVWEB.DWState.DVUser.Company);
        rptSecureUsers.DataBind();

        rptSecureGroups.DataSource = DVWEB.DWSecure.GetSecureGroupItems(DVWEB.DWState.DVUser.Company);
        rptSecureGroups.DataBind();

        // Properties come from DWSecureProperty rather than DWSecure, read for the session user's
        // company.
        rptSecureProperties.DataSource = DVWEB.DWSecureProperty.GetAllProperties(DVWEB.DWState.DVUser.Company);
        rptSecureProperties.DataBind();

        rptSecureMenus.DataSource = DVWEB.DWSecure.GetSecureMenus(DVWEB.DWState.DVUser.Company);
        rptSecureMenus.DataBind();
    }

    /// <summary>
    /// Returns a SecureUserInfos prepared by DWSecure for a new user in the given company, with the
    /// localized NewUser string. Like every page method here, it rethrows any exception as a
    /// SoapException with the server fault code, so the caller receives the message text only.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureUserInfos GetNewUserInfos(string company)
    {
        try
        {
            return DVWEB.DWSecure.GetNewUserInfos(company, Resources.Secure.NewUser);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureUserInfos GetUserInfos(string company, string username)
    {
        try
        {
            return DVWEB.DWSecure.GetUserInfos(company, username);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// The administrator check sits inside the try, so a non-administrator's 403 HttpException is
    /// also turned into a SoapException: the caller sees the forbidden message as an ordinary
    /// server fault, not as an HTTP 403 status.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static bool DeleteUserItem(string company, string username)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            return DVWEB.DWSecure.DeleteUser(company, username);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// bNewUser and bCloneUser are passed through untouched, and DWSecure.UpdateUserInfos decides
    /// how they combine; the administrator check works as in DeleteUserItem.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void UpdateUserInfos(string company, string username, DVWEB.SecureUserInfos userInfos, bool bNewUser, bool bCloneUser)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            DVWEB.DWSecure.UpdateUserInfos(company, username, userInfos, bNewUser, bCloneUser);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureUser GetUserDisplayInfos(string company, string username)
    {
        try
        {
            return DVWEB.DWSecure.GetUserDisplayInfos(company, username);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// type is the integer form of DWPropertyType, the same index used by _zalviroPropTypeLabels.
    /// Casting an integer outside the enum's defined values does not fail here; only an exception
    /// from GetDisplayValue reaches the caller, as a fault.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string CheckPropValue(string value, int type)
    {
        try
        {
            return DWSecureProperty.GetDisplayValue(value, (DWPropertyType)type);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// Passes the raw value to DWSecureProperty.GetDateISO and returns its result, reporting any
    /// failure as a fault.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string GetPropDateISO(string value)
    {
        try
        {
            return DWSecureProperty.GetDateISO(value);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// Takes several group names at once and returns the IZalviRoMenu items DWSecure finds for
    /// them, where GetMenusGroup below takes a single group and returns strings.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static List<IZalviRoMenu> GetMenusGroups(string company, List<string> groups)
    {
        try
        {
            return DVWEB.DWSecure.GetSecureGroupsMenus(company, groups);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// Unlike its neighbours, this method takes no company argument; the company comes from the
    /// session user.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static List<string> GetWindowsUserGroups(string user)
    {
        try
        {
            return DVWEB.DWSecure.GetWindowsUserGroups(DVWEB.DWState.DVUser.Company, user);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureGroupInfos GetGroupInfos(string company, string groupname)
    {
        try
        {
            return DVWEB.DWSecure.GetGroupInfos(company, groupname);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static List<string> GetMenusGroup(string company, string group)
    {
        try
        {
            return DVWEB.DWSecure.GetGroupMenus(company, group);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// bNewGroup is passed through to DWSecure unchanged, after the same administrator check as the
    /// user updates.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void UpdateGroupInfos(string company, string groupname, DVWEB.SecureGroupInfos groupInfos, bool bNewGroup)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            DVWEB.DWSecure.UpdateGroupInfos(company, groupname, groupInfos, bNewGroup);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureGroup GetGroupDisplayInfos(string company, string groupname)
    {
        try
        {
            return DVWEB.DWSecure.GetGroupDisplayInfos(company, groupname);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }


    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureGroupInfos GetNewGroupInfos(string company)
    {
        try
        {
            return DVWEB.DWSecure.GetNewGroupInfos(company, Resources.Secure.NewGroup);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// The administrator check runs before DWSecure.DeleteGroup, and its boolean result is returned
    /// as is.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static bool DeleteGroupItem(string company, string groupname)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            return DVWEB.DWSecure.DeleteGroup(company, groupname);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureProperty GetPropertyInfos(string company, string propName)
    {
        try
        {
            return DVWEB.DWSecureProperty.GetPropertyInfos(company, propName);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static bool DeletePropItem(string company, string propName)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            return DVWEB.DWSecureProperty.DeleteProperty(company, propName);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }


    /// <summary>
    /// Same pattern as UpdateGroupInfos, applied to properties through DWSecureProperty, with the
    /// administrator check first.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void UpdatePropInfos(string company, string propName, DVWEB.SecureProperty propInfos, bool bNewProp)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            DWSecureProperty.UpdatePropertyInfos(company, propName, propInfos, bNewProp);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureProperty GetPropertyDisplayInfos(string company, string propName)
    {
        try
        {
            return DWSecureProperty.GetPropertyDisplayInfos(company, propName);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.SecureProperty GetNewPropInfos(string company)
    {
        try
        {
            return DWSecureProperty.GetNewPropInfos(company, Resources.Secure.NewProperty);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// A plain static helper without the WebMethod attribute, so it is not exposed as a page
    /// method; it asks DWState's browsing path manager whether a connection is defined for the
    /// alias.
    /// </summary>
    public static bool IsDDICnxDefinedForBrowsing(string ddiAlias)
    {
        return DVWEB.DWState.GetDDIPathsManagerForBrowsing().IsDDDICnxDefined(ddiAlias);

    }

    /// <summary>
    /// Opens the alias on the same browsing path manager with the given credentials;
    /// GetDDIPathTables below reads path items through that manager.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void OpenDDICnxForBrowsing(string alias, string user, string pwd)
    {
        try
        {
            DVWEB.DWState.GetDDIPathsManagerForBrowsing().OpenDDDICnx(alias, user, pwd);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static List<DVBLL.DVDDIPathItem> GetDDIPathTables(string alias, string ddiPath)
    {
        try
        {
            // A blank or whitespace-only path becomes the * pattern before the lookup, so "  " is
            // sent as "*". A null path fails on Trim inside the try and reaches the caller as a
            // fault.
            if (ddiPath.Trim().Length == 0)
            {
                ddiPath = "*";
            }

            return DVWEB.DWState.GetDDIPathsManagerForBrowsing().GetDDIPathItems(alias, ddiPath);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// Returns the ID produced by DWSecure.UpdateMenuInfos, which replaces the menuID argument
    /// before it is returned.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static int UpdateMenuInfos(string company, int menuID, string menuName, string menuPath, bool bNewMenu)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            menuID = DVWEB.DWSecure.UpdateMenuInfos(company, menuID, menuName, menuPath, bNewMenu);
            return menuID;
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static List<string> GetAllMenus(string company)
    {
        try
        {
            // Same alias projection as the _zalviroMenus array written on first load, but for the
            // company passed in.
            return DVWEB.DWSecure.GetSecureMenus(company).Select(x => x.MenuAlias).ToList();
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void DeleteMenu(string company, int menuID)
    {
        try
        {
            if (!DWState.DVUser.IsAdministrator)
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            DWSecure.DeleteMenu(company, menuID);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// Unlike most methods here, this one keeps the caught exception as the SoapException's inner
    /// exception.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static DVWEB.ZalviRoFolderContent GetFolderContent(string path, string extension, bool bOnlyFolders)
    {
        try
        {
            return DVWEB.FileManager.GetFolderContent(path, extension, bOnlyFolders);
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode, ex);
        }
    }

    /// <summary>
    /// Raises a fault when DWSecure.TryLockSecure cannot take the lock, and the out host name picks
    /// the message. The value __zalviroSecureApp selects the access-denied text; any other name is
    /// put into the locked message's placeholder.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void SetSecureLock()
    {
        try
        {
            string sAppHostName;
            if (!DVWEB.DWSecure.TryLockSecure(out sAppHostName))
            {
                string sMsg;
                if (sAppHostName == "__zalviroSecureApp")
                {
                    sMsg = Resources.Secure.ErrDBSecureAccessdenied;
                }
                else
                {
                    // For example, a host name SRV01 yields ErrDBSecureLocked with SRV01
                    // substituted for its format item.
                    sMsg = String.Format(Resources.Secure.ErrDBSecureLocked, sAppHostName);
                }

                // This plain Exception is caught just below and rethrown as a SoapException that
                // carries it as the inner exception.
                throw new Exception(sMsg);
            }
        }
        catch (System.Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode, ex);
        }
    }

    /// <summary>
    /// Renews the lock. The ownership check runs outside any try, so when the session user no
    /// longer holds the lock, the disconnect fault is thrown directly; otherwise SetSecureLock
    /// tries to take the lock again.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void UpdateSecureLock()
    {
        if (!DVWEB.DWSecure.IsSecureLockedByUser())
        {
            throw new SoapException(Resources.Secure.ErrDBSecureDisconnect, SoapException.ServerFaultCode);
        }

        SetSecureLock();
    }
}
