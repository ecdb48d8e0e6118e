/*
 * Turns menu selections into page URLs and back again. BuildURLShortcut and BuildURLShortcutBase
 * choose a target page for a menu, menu item or shared-folder file and write identifying keys
 * through DVQS into a NameValueCollection. Parameter values, output format, the exec flag and, for
 * some modes, credentials are added before the URL is joined. GetMenuItem and GetMenuItemFromQS
 * read those same keys back: menu alias, item id, relative path, type, item type and item name.
 * They resolve the menu, item, file and leaf objects, reusing a cached executable item from
 * DWState when it matches. The rest are small helpers for page titles, output file URLs, format
 * parsing and calendar dates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;


using DVBLL;

namespace DVWEB
{
    /// <summary>
    /// Helper class
    /// </summary>
    public static class DWDisplay
    {
        #region Check content
        /// <summary>
        /// Can run request
        /// </summary>
        /// <param name="dvMenuExeItem">DV menu exe item instance to check</param>
        /// <param name="WebControls">List of controls to check</param>
        /// <returns>True if request can be run without any user input</returns>
        public static bool CanRun(DVMenuExeItem dvMenuExeItem, WebControl[] WebControls)
        {
            // Any visible parameter needs user input, so one visible parameter is enough to refuse
            // automatic execution.
            for (int ii = 0; ii < dvMenuExeItem.Params.Count; ii++)
            {
                if (dvMenuExeItem.Params[ii].Visible)
                {
                    return false;
                }
            }

            // Despite its name, this counts visible RadioButton controls. Other control types are
            // ignored. The method returns false as soon as a second visible radio button is seen,
            // so zero or one visible radio button still allows the run. Example: a visible radio
            // button, a text box, then another visible radio button gives false on the third
            // control.
            int nbOptionGroupHidden = 0;
            foreach (WebControl item in WebControls)
            {
                if (item.GetType() == typeof(RadioButton) && item.Visible)
                {
                    nbOptionGroupHidden++;
                }

                if (nbOptionGroupHidden > 1)
                {
                    return false;
                }
            }

            // Reached only when no parameter is visible and at most one radio button is visible.
            return true;
        }
        #endregion

        /// <summary>
        /// Returns HTTP URL of output file resulting from server execution
        /// </summary>
        /// <param name="Context">Current HTTP context</param>
        /// <param name="Output">Output file</param>
        /// <returns>HTTP URL</returns>
        public static string GetHttpUrl(HttpContext Context, string Output)
        {
            // Converts the output file's directory into the relative path used in the URL, through
            // DVDocHelper.SetPath2 with the purge setting from Global.
            string relPath = DVDocHelper.SetPath2(Context, Path.GetDirectoryName(Output), Global.PurgeDirKeepLast);

            // Joins the request's scheme, user, password, host and port, the application path, the
            // relative directory and the escaped file name. It then appends the current request's
            // query string as rebuilt by DVQS.RebuildQS. Only the file name is escaped. For
            // example, "my report.pdf" becomes "my%20report.pdf".
            return string.Format("{0}{1}/{2}/{3}", ZalviRo.ZalviroUri.GetSchemeUserPasswordHostAndPort(Context.Request), Context.Request.ApplicationPath, relPath, Uri.EscapeUriString(Path.GetFileName(Output))) + DVQS.RebuildQS(Context.Request.QueryString);
        }

        /// <summary>
        /// Replaces a file nummber by another one in the specified filename
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="New"></param>
        /// <returns></returns>
        public static string ReplaceNumFile(string FileName, string New)
        {
            // Any exception from path parsing or the regex, such as one caused by a null file
            // name, makes the method return null rather than throw.
            try
            {
                string path = Path.GetDirectoryName(FileName);
                string ext = Path.GetExtension(FileName);

                // Only trailing digits of the name without its extension are replaced. For
                // example, "report12.pdf" with New "7" gives "report7.pdf". A name with no
                // trailing digits comes back unchanged. The directory and extension are rejoined
                // afterwards.
                FileName = _rFileNum.Replace(Path.GetFileNameWithoutExtension(FileName), New);
                return Path.Combine(path, FileName + ext);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches one or more digits at the very end of the input. It is compiled once and shared
        /// by every call of ReplaceNumFile.
        /// </summary>
        private static Regex _rFileNum = new Regex("[0-9]+$", RegexOptions.Compiled);

        /// <summary>
        /// Builds page title for product
        /// </summary>
        /// <returns></returns>
        public static string BuildPageTitle()
        {
            // The resource string is a format pattern that receives the product name as its first
            // argument.
            return String.Format(Resources.Resources.DefaultPageTitle, Global.ProductName);
        }

        /// <summary>
        /// Builds page title for product
        /// </summary>
        /// <param name="subTitle">Subtitle to add after product name</param>
        /// <returns></returns>
        public static string BuildPageTitle(string subTitle)
        {
            string PageTitle = BuildPageTitle();
            // A null, empty or whitespace subtitle leaves the base title alone. Otherwise " - "
            // and the subtitle are appended. For example, "Reports" gives the base title followed
            // by " - Reports".
            if (!String.IsNullOrWhiteSpace(subTitle))
            {
                PageTitle += " - " + subTitle;
            }
            return PageTitle;
        }

        /// <summary>
        /// Builds URL shortcut from information about Menu, MenuItem and MenuExeItem
        /// </summary>
        /// <param name="dvMenu">Instance of DVMenu</param>
        /// <param name="dvMenuItem">MenuItem instance</param>
        /// <param name="dvFileItem">Instance of DVFileItem</param>
        /// <param name="dvMenuExeItem">MenuExItem instance</param>
        /// <param name="exec">True to automatically execute</param>
        /// <param name="mode">Shortcut mode</param>
        /// <returns>URL for shortcut</returns>
        public static string BuildURLShortcut(string URLSchemeDomainAnPort, DVMenu dvMenu, DVMenuItem dvMenuItem, DVFileItem dvFileItem, DVMenuExeItem dvMenuExeItem, bool exec, DWShortcutMode mode, DWOutputFormatInfo outputFormatInfo)
        {
            // Throwaway collection and base for the full overload. Only the joined URL it returns
            // is used here.
            string urlBase = "";
            NameValueCollection queryString = HttpUtility.ParseQueryString("");

            return BuildURLShortcut(URLSchemeDomainAnPort, dvMenu, dvMenuItem, dvFileItem, dvMenuExeItem, exec, mode, outputFormatInfo, ref queryString, out urlBase);
        }

        /// <summary>
        /// Builds a plain menu URL with no executable item, then adds calendar keys for the date,
        /// the view the user came from and the navigation value. Null arguments leave their keys
        /// out.
        /// </summary>
        public static string BuildURLShortcutWithCalendarInfos(string URLSchemeDomainAnPort, DVMenu dvMenu, DVMenuItem dvMenuItem, DVFileItem dvFileItem, string YYYYMMDDDate, string fromViewType, bool calendarToolBar = false)
        {
            string urlBase = "";
            NameValueCollection queryString = HttpUtility.ParseQueryString("");

            // The returned string is ignored. Only urlBase and queryString are needed, so the
            // calendar keys can be added before the query string is built. With a null executable
            // item, urlBase is already absolute and no format or exec key is set.
            BuildURLShortcut(URLSchemeDomainAnPort, dvMenu, dvMenuItem, dvFileItem, null, false, DWShortcutMode.Standard, null, ref queryString, out urlBase);
            if (YYYYMMDDDate != null)
            {
                DVQS.SetDateItem(queryString, YYYYMMDDDate);
            }
            if (fromViewType != null)
            {
                DVQS.SetFromViewType(queryString, fromViewType);
            }
            if (calendarToolBar)
            {
                DVQS.SetNav(queryString, "2");
            }
            // The base URL is joined with the serialized collection. DVQS.BuildQS is expected to
            // supply any separator.
            return urlBase + DVQS.BuildQS(queryString);
        }

        /// <summary>
        /// Builds URL shortcut from information about Menu, MenuItem and MenuExeItem
        /// </summary>
        /// <param name="dvMenu">Instance of DVMenu</param>
        /// <param name="dvMenuItem">MenuItem instance</param>
        /// <param name="dvFileItem">Instance of DVFileItem</param>
        /// <param name="dvMenuExeItem">MenuExItem instance</param>
        /// <param name="exec">True to automatically execute</param>
        /// <returns>URL for shortcut</returns>
        public static string BuildURLShortcut(string URLSchemeDomainAnPort, DVMenu dvMenu, DVMenuItem dvMenuItem, DVFileItem dvFileItem, DVMenuExeItem dvMenuExeItem, bool exec, DWShortcutMode mode, DWOutputFormatInfo outputFormatInfo, ref NameValueCollection queryString, out string urlBase)
        {
            // queryString is passed by ref. A caller's collection is filled in place, and a null
            // one is replaced with a new empty collection that the caller receives.
            urlBase = "";
            if (queryString == null)
            {
                queryString = HttpUtility.ParseQueryString("");
            }

            // Chooses the target page and writes the menu, item and path keys. URL menu items may
            // replace queryString with a new collection at this step.
            BuildURLShortcutBase(dvMenu, dvMenuItem, dvFileItem, mode, ref urlBase, ref queryString);
            // Absolute results, such as a PBIX report address or a URL menu item, are kept as they
            // are. App-relative paths like "~/Menus/Display.aspx" are resolved against the
            // application root and prefixed with URLSchemeDomainAnPort.
            urlBase = Uri.IsWellFormedUriString(urlBase, UriKind.Absolute) ? urlBase : URLSchemeDomainAnPort + VirtualPathUtility.ToAbsolute(urlBase);

            if (dvMenuExeItem != null)
            {
                string[] paramsNames, paramsValues, paramsValuesWoConv;
                // Fills three parallel arrays. The loop below indexes all three and
                // dvMenuExeItem.Params by the same position, so they must line up one-to-one.
                dvMenuExeItem.BuildParamsNamesValuesForURL(out paramsNames, out paramsValues, out paramsValuesWoConv);

                string qlikView_ParamsConfig = string.Empty;

                for (int ii = 0; ii < paramsValues.Length; ii++)
                {
                    // Parameters still at their default value are left out of the URL entirely.
                    if (!dvMenuExeItem.IsParamValueDefaultValue(paramsValues[ii], paramsValuesWoConv[ii]))
                    {
                        // Because && binds tighter than ||, every mode except WebQuery and
                        // QlikView always writes the value. In those two modes the value is
                        // written only in three cases: exec is set, the parameter is ignored with
                        // an ignore value, or ValueToUse is non-empty. Otherwise the parameter
                        // becomes a placeholder for the consuming tool.
                        if (!(DWShortcutMode.WebQuery == mode || DWShortcutMode.QlikView == mode) || (exec
                            || dvMenuExeItem.Params[ii].Ignore && dvMenuExeItem.Params[ii].IsValueIgnore()
                            || dvMenuExeItem.Params[ii].ValueToUse != string.Empty))
                        {
                            DVQS.SetParamValue(queryString, paramsValues[ii], paramsValuesWoConv[ii]);
                        }
                        else
                        {
                            switch (mode)
                            {
                                case DWShortcutMode.WebQuery:
                                    DVQS.SetWebQueryParam(queryString, paramsValues[ii]);
                                    break;
                                case DWShortcutMode.QlikView:
                                    // The QlikView_Param template has its ZALVIRO_PNAME and
                                    // ZALVIRO_PTITLE markers replaced by the parameter value and
                                    // name. Its literal two-character "\n" sequences become real
                                    // line breaks. One block is appended per placeholder
                                    // parameter.
                                    qlikView_ParamsConfig += Global.QlikView_Param.Replace("ZALVIRO_PNAME", paramsValues[ii]).Replace("ZALVIRO_PTITLE", paramsNames[ii]).Replace("\\n", Environment.NewLine);
                                    DVQS.SetQlikViewParam(queryString, paramsValues[ii]);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                // Every non-standard mode discards the page chosen by BuildURLShortcutBase and
                // targets the Query.ashx handler instead. The menu keys already in the collection
                // are kept.
                if (mode != DWShortcutMode.Standard)
                {
                    urlBase = URLSchemeDomainAnPort + VirtualPathUtility.ToAbsolute("~/Menus/Query.ashx");

                    // The user id and password from the cookie are added to the URL only when the
                    // authentication mode is not ZALVIRO and the
                    // MiscShortcutsAllowedInZalviRoAuthent setting is on.
                    if (Global.DWAuthMode != DVSecurity.AuthMode.ZALVIRO && Global.MiscShortcutsAllowedInZalviRoAuthent)
                    {
                        DVQS.SetUid(queryString, DWCookie.UID);
                        DVQS.SetPwd(queryString, DWCookie.PWD);
                    }

                    // Each mode writes its own format keyword. WebQuery and QlikView also carry
                    // the user's language formats.
                    switch (mode)
                    {
                        case DWShortcutMode.WebQuery:
                            DVQS.SetLanguage(queryString, DWCookie.LanguageFormats);
                            DVQS.SetFormat(queryString, DVOutputFormatInfo.WebQuery);
                            break;
                        case DWShortcutMode.GoogleDataTable:
                            DVQS.SetFormat(queryString, DVOutputFormatInfo.GoogleDataTable);
                            break;
                        case DWShortcutMode.QlikView:
                            DVQS.SetLanguage(queryString, DWCookie.LanguageFormats);
                            DVQS.SetFormat(queryString, DVOutputFormatInfo.WebQuery);
                            // For QlikView, the full query URL is embedded into the QlikView_Exec
                            // template in place of ZALVIRO_URL. The method returns that script
                            // text, preceded by the parameter blocks, instead of a URL.
                            string url = urlBase + DVQS.BuildQS(queryString);
                            string qlikView_selectToRetrieveNewData = Global.QlikView_Exec.Replace("ZALVIRO_URL", url);
                            return qlikView_ParamsConfig + qlikView_selectToRetrieveNewData.Replace("\\n", Environment.NewLine);
                        case DWShortcutMode.AtomFeed:
                            DVQS.SetFormat(queryString, DVOutputFormatInfo.Atom);
                            break;
                        case DWShortcutMode.PivotDataTable:
                            DVQS.SetFormat(queryString, DVOutputFormatInfo.PivotDataTable);
                            break;
                        case DWShortcutMode.REST:
                            DVQS.SetFormat(queryString, DVOutputFormatInfo.REST);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Standard mode adds an explicit output format only when one is given. Its
                    // options are added only when they are non-empty.
                    if (outputFormatInfo != null)
                    {
                        DVQS.SetFormat(queryString, outputFormatInfo.FormatKeyword);
                        if (!string.IsNullOrEmpty(outputFormatInfo.FormatOptions))
                        {
                            DVQS.SetOptions(queryString, outputFormatInfo.FormatOptions);
                        }
                    }

                    // In standard mode the exec key is always written, as "1" or "0".
                    // BuildURLShortcutBase removed any earlier exec key first.
                    if (exec)
                    {
                        DVQS.SetExec(queryString, "1");
                    }
                    else
                    {
                        DVQS.SetExec(queryString, "0");
                    }
                }
            }

            // When dvMenuExeItem is null, the URL carries only the keys set by
            // BuildURLShortcutBase, with no parameters, format or exec flag.
            return urlBase + DVQS.BuildQS(queryString);
        }

        /// <summary>
        /// Picks the target page into urlBase and writes the menu, item and path keys into
        /// queryString. The result is app-relative ("~/…") or absolute, and BuildURLShortcut turns
        /// it into a full URL. A null queryString is replaced with a new collection.
        /// </summary>
        public static void BuildURLShortcutBase(DVMenu dvMenu, DVMenuItem dvMenuItem, DVFileItem dvFileItem, DWShortcutMode mode, ref string urlBase, ref NameValueCollection queryString)
        {
            // Without a menu item, the menu page itself is the target.
            urlBase = "~/Menus/Menu.aspx";
            if (queryString == null)
            {
                queryString = HttpUtility.ParseQueryString("");
            }

            // Clears any exec key left in a reused collection, so a base URL never runs the item
            // by itself.
            DVQS.RemoveExec(queryString);
            // The menu is identified by its Description. GetMenuItem looks it up by description
            // first and falls back to alias.
            DVQS.SetMenuAlias(queryString, dvMenu.Description);
            if (dvMenuItem == null)
            {
                return;
            }
            DVQS.SetMenuItemId(queryString, dvMenuItem.Id.ToString());

            object oMenuItem = null;
            if (dvFileItem == null)
            {
                oMenuItem = dvMenuItem;
            }
            else
            {
                // A file item is only expected under a shared-folder menu item. Any other menu
                // item type makes this cast throw InvalidCastException.
                DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;
                // Group shared folders prefix the folder alias as the first path segment. For
                // example, alias "Sales" and RelPath "reports/a.pdf" give "Sales/reports/a.pdf".
                // GetMenuItem passes component 0 to PathRemoveComponent for group folders when
                // reading the path back.
                if (dvMenuSharedFolderItem.IsGroupSharedFolder)
                {
                    DVQS.SetRelativePath(queryString, dvMenuSharedFolderItem.Alias + "/" + dvFileItem.RelPath);
                }
                else
                {
                    DVQS.SetRelativePath(queryString, dvFileItem.RelPath);
                }
                oMenuItem = dvFileItem;
            }
            // Reset so the page is decided only by the node type below. Every case assigns a
            // value.
            urlBase = "";
            // The node type comes from the file item when one was given, otherwise from the menu
            // item.
            switch (DWMenuItems.GetNodeType(oMenuItem))
            {
                case DWMenuItems.NodeType.SharedFolder:
                    DVMenuSharedFolderItem item = (DVMenuSharedFolderItem)oMenuItem;
                    if (item.IsGroupSharedFolder)
                    {
                        // A group shared folder is addressed by its Text as the relative path.
                        DVQS.SetRelativePath(queryString, item.Text);
                    }
                    if (item.ShowAsCalendar) urlBase = "~/Menus/MenuCalendarSharedFolder.aspx";
                    else urlBase = "~/Menus/MenuShareFolder.aspx";
                    break;

                case DWMenuItems.NodeType.WFVFolder:
                    urlBase = "~/Menus/WFVFolder.aspx";
                    break;

                case DWMenuItems.NodeType.Folder:
                    urlBase = "~/Menus/MenuItemFolder.aspx";
                    break;

                case DWMenuItems.NodeType.GroupFolder:
                    urlBase = "~/Menus/MenuItemFileFolder.aspx";
                    break;

                case DWMenuItems.NodeType.File:
                    DVFileItem file = (DVFileItem)oMenuItem;
                    switch (file.Type)
                    {
                        case DVFileItemType.D7VEMSharedFolderCalendarDay:
                        case DVFileItemType.D7VEMSharedFolderCalendarTask:
                            // Calendar day and task files open in the calendar page only when
                            // their shared folder is shown as a calendar. Otherwise they open in
                            // the file folder page.
                            if (((DVMenuSharedFolderItem)dvMenuItem).ShowAsCalendar) urlBase = "~/Menus/MenuCalendarSharedFolder.aspx";
                            else urlBase = "~/Menus/MenuItemFileFolder.aspx";
                            break;
                        case DVFileItemType.D7VEMSharedFolderWFV:
                            urlBase = "~/Menus/WFVFolder.aspx";
                            break;
                        // Vision items carry type "vision" and the numeric item type. GetMenuItem
                        // parses the number back with long.Parse to pick the leaf item.
                        case DVFileItemType.D7VEMSharedFolderWV_VQR:
                        case DVFileItemType.D7VEMSharedFolderWV_VPL:
                        case DVFileItemType.D7VEMSharedFolderWV_VQL:
                            urlBase = "~/Menus/WFVFolder.aspx";
                            DVQS.SetType(queryString, "vision");
                            DVQS.SetItemType(queryString, file.Type);
                            break;
                        // These types also carry the display name. GetMenuItem passes it back as
                        // itemName to GetFileItemFromWFV and to the cache check.
                        case DVFileItemType.Query:   // a query of a project (its folder's items)
                        case DVFileItemType.D7VEMSharedFolderWiseDSV:
                        case DVFileItemType.D7VEMSharedFolderWiseUDT:
                        case DVFileItemType.D7VEMSharedFolderWiseAST:
                        case DVFileItemType.D7VEMSharedFolderWiseOBE:
                        case DVFileItemType.D7VEMSharedFolderWiseRDT:
                        case DVFileItemType.D7VEMSharedFolderWiseADC:
                            urlBase = "~/Menus/ShowParameters.aspx";
                            DVQS.SetType(queryString, "vision");
                            DVQS.SetItemType(queryString, file.Type);
                            DVQS.SetItemName(queryString, file.DisplayName);
                            break;
                        default:
                            // Other files open by extension in standard mode. Every other shortcut
                            // mode sends them to the query handler.
                            switch (mode)
                            {
                                case DWShortcutMode.Standard:                       
                                    // The extension is lowercased, so ".XPT" and ".xpt" are
                                    // treated the same.
                                    switch (Path.GetExtension(file.RelPath).ToLower())
                                    {
                                        case ".xpt":
                                            urlBase = "~/Menus/ShowParameters.aspx";
                                            break;
                                        case ".pbix":
                                            if (Global.EnablePBIXFileDisplay)
                                            {
                                                // The page name is resolved against the request's
                                                // base URI with standard Uri rules. A base ending in
                                                // "/" gets the name appended, while otherwise the
                                                // last segment is replaced. The result is absolute,
                                                // so BuildURLShortcut keeps it without prefixing.
                                                urlBase = new Uri(ZalviRo.ZalviroUri.GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpContext.Current.Request), "ShowPBIReport.aspx").AbsoluteUri;
                                            }
                                            else
                                            {
                                                urlBase = "~/Menus/Display.aspx";
                                            }
                                            break;
                                        default:
                                            urlBase = "~/Menus/Display.aspx";
                                            break;
                                    }
                                    break;
                                default:
                                    urlBase = "~/Menus/Query.ashx";
                                    break;
                            }
                            break;
                    }
                    break;

                case DWMenuItems.NodeType.URL:
                    DVMenuURLItem dvMenuURLItem = (DVMenuURLItem)oMenuItem;
                    // A URL item supplies its own address. When it has a query part, that part
                    // becomes a new collection. This replaces the menu alias and item id written
                    // above, and the caller receives the new collection through ref. For example,
                    // "base?a=1&b=2" gives urlBase "base" and the keys a and b.
                    string url = dvMenuURLItem.BuildSSDOEMURL(HttpContext.Current.Request.Url.Host, HttpContext.Current.Request.Url.Port);
                    int posQS;
                    if ((posQS = url.IndexOf('?')) > -1)
                    {
                        urlBase = url.Substring(0, posQS);
                        if (posQS < url.Length)
                        {
                             queryString = HttpUtility.ParseQueryString(url.Substring(posQS + 1));
                        }
                        else
                        {
                            queryString.Clear();
                        }
                    }
                    else
                    {
                        // Without a '?', the whole URL is the base and every key written earlier
                        // is cleared.
                        urlBase = url;
                        queryString.Clear();
                    }
                    break;

                // Parameterized item types open the parameter entry page first.
                case DWMenuItems.NodeType.Query:
                case DWMenuItems.NodeType.Report:
                case DWMenuItems.NodeType.Pivot:
                case DWMenuItems.NodeType.Cube:
                case DWMenuItems.NodeType.ReportBook:
                case DWMenuItems.NodeType.CubeOlap:
                    urlBase = "~/Menus/ShowParameters.aspx";
                    break;

                // Static items show existing output directly without a parameter step.
                case DWMenuItems.NodeType.StaticQuery:
                case DWMenuItems.NodeType.StaticReport:
                case DWMenuItems.NodeType.StaticCube:
                    urlBase = "~/Menus/Display.aspx";
                    break;

                // These node types are downloaded through a handler instead of being shown on a
                // page.
                case DWMenuItems.NodeType.EBIS:
                case DWMenuItems.NodeType.DSV:
                    urlBase = "~/Menus/Download.ashx";
                    break;

                default:
                    urlBase = "~/Menus/Display.aspx";
                    break;
            }
        }
        
        /// <summary>
        /// Gets DVMenuItem instance from menu datas
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="dvMenus"></param>
        /// <param name="menuAlias"></param>
        /// <param name="itemId"></param>
        /// <param name="relativePath"></param>
        /// <param name="typeS"></param>
        /// <param name="itemType"></param>
        /// <param name="itemName"></param>
        /// <param name="bReloadSharedFolders"></param>
        /// <param name="dvMenu"></param>
        /// <param name="dvMenuSharedFolderItem"></param>
        /// <param name="dvMenuItem"></param>
        /// <param name="dvFileItem"></param>
        /// <param name="dvFileItemLeaf"></param>
        /// <param name="dvMenuItemLeaf"></param>
        public static void GetMenuItem(
            DVUser dvUser,
            DVMenuList dvMenus,
            string menuAlias,
            string itemId,
            string relativePath,
            string typeS,
            string itemType,
            string itemName,
            bool bReloadSharedFolders,
            ref DVMenu dvMenu,
            ref DVMenuSharedFolderItem dvMenuSharedFolderItem,
            ref DVMenuItem dvMenuItem,
            ref DVFileItem dvFileItem,
            ref DVFileItem dvFileItemLeaf,
            ref DVMenuItem dvMenuItemLeaf)
        {
            // Same lookup with the Display processing mode, so .xpt files get their data source
            // resolved.
            GetMenuItem(
                dvUser,
                dvMenus,
                menuAlias,
                itemId,
                relativePath,
                typeS,
                itemType,
                itemName,
                bReloadSharedFolders,
                DWAsyncProcessMode.Display,
                ref dvMenu,
                ref dvMenuSharedFolderItem,
                ref dvMenuItem,
                ref dvFileItem,
                ref dvFileItemLeaf,
                ref dvMenuItemLeaf);
        }
        
        /// <summary>
        /// Gets DVMenuItem instance from menu datas
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="dvMenus"></param>
        /// <param name="menuAlias"></param>
        /// <param name="itemId"></param>
        /// <param name="relativePath"></param>
        /// <param name="typeS"></param>
        /// <param name="itemType"></param>
        /// <param name="itemName"></param>
        /// <param name="bReloadSharedFolders"></param>
        /// <param name="mode">Async processing mode.</param>
        /// <param name="dvMenu"></param>
        /// <param name="dvMenuSharedFolderItem"></param>
        /// <param name="dvMenuItem"></param>
        /// <param name="dvFileItem"></param>
        /// <param name="dvFileItemLeaf"></param>
        /// <param name="dvMenuItemLeaf"></param>
        public static void GetMenuItem(
            DVUser dvUser,
            DVMenuList dvMenus,
            string menuAlias,
            string itemId,
            string relativePath,
            string typeS,
            string itemType,
            string itemName,
            bool bReloadSharedFolders,
            DWAsyncProcessMode mode,
            ref DVMenu dvMenu,
            ref DVMenuSharedFolderItem dvMenuSharedFolderItem,
            ref DVMenuItem dvMenuItem,
            ref DVFileItem dvFileItem,
            ref DVFileItem dvFileItemLeaf,
            ref DVMenuItem dvMenuItemLeaf)
        {
            long iId = 0;
            // Accepts either a menu description, which BuildURLShortcutBase writes, or an alias.
            // An unknown value throws.
            dvMenu = dvMenus.FindByDescription(menuAlias);
            if (dvMenu == null)
            {
                dvMenu = dvMenus.FindByAlias(menuAlias);
            }
            if (dvMenu == null)
            {
                throw new Exception("The menu is not valid!");
            }

            // Without an item id only dvMenu is set. The other ref arguments keep whatever the
            // caller passed in.
            if (itemId == null)
            {
                return;
            }

            // A non-numeric or out-of-range id throws FormatException or OverflowException.
            iId = long.Parse(itemId);

            dvMenuItem = dvMenu.GetMenuItem(iId, relativePath);
            if (dvMenuItem == null)
            {
                throw new Exception("The menu item is not valid!");
            }

            // Exact type comparison, so a subclass of DVMenuSharedFolderItem does not take this
            // branch.
            if (dvMenuItem.GetType() == typeof(DVMenuSharedFolderItem))
            {
                dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;
                if (bReloadSharedFolders)
                    dvMenuSharedFolderItem.LoadSharedFolderContent(dvUser, false);
            }

            // File and leaf resolution happens only for shared folders addressed with a relative
            // path. All other items take the else branch at the end.
            if (dvMenuSharedFolderItem != null && relativePath != null)
            {
                if (dvMenuSharedFolderItem.IsGroupSharedFolder)
                {
                    // Component 0 is passed to PathRemoveComponent for group folders, mirroring
                    // the alias segment BuildURLShortcutBase puts first. Backslashes are then
                    // turned into forward slashes before the lookup.
                    relativePath = DVMenuSharedFolderItem.PathRemoveComponent(relativePath, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                }
                // Only the exact, case-sensitive type "folder" looks up a folder. Any other type,
                // including null, looks up a file.
                dvFileItem = (typeS == "folder" ? dvMenuSharedFolderItem.GetFolderItem(dvUser, relativePath) : dvMenuSharedFolderItem.GetFileItem(dvUser, relativePath));
                if (dvFileItem != null)
                {
                    // WFV folders have their items loaded here unless the shared folder shows
                    // vision item types as subdirectories.
                    if (DVFileItemType.D7VEMSharedFolderWFV == dvFileItem.Type
                        && !dvMenuSharedFolderItem.ShowVisionItemTypeAsSubdirectory)
                    {
                        dvMenuSharedFolderItem.GetWFVItems(dvUser, dvFileItem);
                    }

                    if (typeS != null)
                    {
                        // "vision" and "v" are matched in any letter case. Any other non-null type
                        // uses the file item itself as the leaf.
                        if (typeS.ToLower() == "vision" || typeS.ToLower() == "v")
                        {
                            // itemType must hold a number. A null or non-numeric value throws from
                            // long.Parse.
                            DVFileItemType iType = (DVFileItemType)(int)long.Parse(itemType);

                            switch (iType)
                            {
                                case DVFileItemType.D7VEMSharedFolderWV_VQR:
                                case DVFileItemType.D7VEMSharedFolderWV_VPL:
                                case DVFileItemType.D7VEMSharedFolderWV_VQL:
                                    dvFileItemLeaf = dvMenuSharedFolderItem.GetFolderItemFromWFV(dvUser, dvFileItem, iType);
                                    break;
                                case DVFileItemType.Query:   // a query of a project (its folder's items)
                                case DVFileItemType.D7VEMSharedFolderWiseDSV:
                                case DVFileItemType.D7VEMSharedFolderWiseUDT:
                                case DVFileItemType.D7VEMSharedFolderWiseAST:
                                case DVFileItemType.D7VEMSharedFolderWiseOBE:
                                case DVFileItemType.D7VEMSharedFolderWiseRDT:
                                case DVFileItemType.D7VEMSharedFolderWiseADC:
                                    dvFileItemLeaf = dvMenuSharedFolderItem.GetFileItemFromWFV(dvUser, dvFileItem, itemName, iType);
                                    // A cached executable item from DWState is reused only when
                                    // all of these hold: no reload was asked for, and its file
                                    // path, item type and query name all match this request.
                                    // Otherwise a new item is built from the shared folder.
                                    DVMenuExeItem dvMenuExeItemCached = DWState.GetMenuExeItem(HttpContext.Current, menuAlias, itemId, relativePath, itemType, itemName);
                                    if (!bReloadSharedFolders
                                        && dvMenuExeItemCached != null
                                        && dvMenuExeItemCached.FileName == dvMenuSharedFolderItem.GetFullFilePath(dvFileItem.FileName, false)
                                        && (int)dvMenuExeItemCached.D7VEMItemType == (int)iType
                                        && dvMenuExeItemCached.QueryName == itemName
                                        )
                                    {
                                        dvMenuItemLeaf = dvMenuExeItemCached;
                                        break;
                                    }
                                    else
                                    {
                                        dvMenuItemLeaf = dvMenuSharedFolderItem.GetDVMenuExeItem(dvUser, DWCookie.PWD, 30, dvFileItemLeaf);
                                    }
                                    break;
                                default:
                                    dvFileItemLeaf = dvMenuSharedFolderItem.GetFileItemFromWFV(dvUser, dvFileItem, itemName, iType);
                                    break;
                            }
                        }
                        else
                        {
                            dvFileItemLeaf = dvFileItem;
                        }
                    }
                    else
                    {
                        dvFileItemLeaf = dvFileItem;
                    }

                    // Except in Send mode, a file with the exact extension ".xpt" is turned into
                    // an executable item from the data source URL stored inside the file.
                    if (DWAsyncProcessMode.Send != mode && ".xpt" == dvFileItem.Extension)
                    {
                        string filePath = dvMenuSharedFolderItem.GetFilePath(dvFileItem);
                        // The cache is reused for an .xpt file only when its ItemPath and Text
                        // match this file and its type is CrystalReport.
                        var dvMenuExeItemCached = DWState.GetMenuExeItem(HttpContext.Current, menuAlias, itemId, relativePath, itemType, itemName);
                        if (!bReloadSharedFolders
                                    && dvMenuExeItemCached != null
                                    && dvMenuExeItemCached.ItemPath == dvFileItem.ItemPath
                                    && dvMenuExeItemCached.Text == dvFileItem.FileName
                                    && dvMenuExeItemCached.D7VEMItemType == D7VEMMenuItemType.CrystalReport
                                    )
                        {
                            dvMenuItemLeaf = dvMenuExeItemCached;
                        }
                        else
                        {
                            XmlDocument xd = new XmlDocument();
                            // With no resolver, XmlDocument does not fetch external DTDs or
                            // entities while loading the file.
                            xd.XmlResolver = null;
                            xd.Load(filePath);
                            // When the file has no data source URL, dvMenuItemLeaf keeps the value
                            // set above.
                            var url = xd.SelectSingleNode("/document/dataSource/url");
                            if (url != null)
                            {
                                // Parses only the part after '?'. When there is no '?', IndexOf
                                // returns -1, the substring starts at 0, and the whole text is
                                // parsed.
                                var nameValueCollection = HttpUtility.ParseQueryString(url.InnerText.Substring(url.InnerText.IndexOf("?") + 1));
                                DVMenu dvMenu001 = null;
                                DVMenuSharedFolderItem dvMenuSharedFolderItem001 = null;
                                DVMenuItem dvMenuItem001 = null;
                                DVFileItem dvFileItem001 = null;
                                DVFileItem dvFileItemLeaf001 = null;
                                DVMenuItem dvMenuItemLeaf001 = null;
                                // Resolves the data source through its own menu keys with fresh
                                // locals, without reloading shared folders, and in Display mode.
                                GetMenuItem(
                                    dvUser,
                                    dvMenus,
                                    DVQS.GetMenuAlias(nameValueCollection),
                                    DVQS.GetMenuItemId(nameValueCollection),
                                    DVQS.GetRelativePath(nameValueCollection),
                                    DVQS.GetType(nameValueCollection),
                                    DVQS.GetItemType(nameValueCollection),
                                    DVQS.GetItemName(nameValueCollection),
                                    false,
                                    ref dvMenu001,
                                    ref dvMenuSharedFolderItem001,
                                    ref dvMenuItem001,
                                    ref dvFileItem001,
                                    ref dvFileItemLeaf001,
                                    ref dvMenuItemLeaf001);
                                // The data source item is cloned and limited to PivotDataTable
                                // output. It takes the .xpt file's ItemPath and name as Text,
                                // which are the two values the cache test above compares.
                                if (dvMenuItemLeaf001 is DVMenuExeItem)
                                {
                                    DVMenuExeItem dvMenuExeItem = ((DVMenuExeItem)dvMenuItemLeaf001).Clone();
                                    dvMenuExeItem.PDF = false;
                                    dvMenuExeItem.HTML = false;
                                    dvMenuExeItem.Formats = new string[] { DVOutputFormatInfo.PivotDataTable };
                                    dvMenuExeItem.ItemPath = dvFileItem.ItemPath;
                                    dvMenuExeItem.Text = dvFileItem.FileName;
                                    dvMenuItemLeaf = dvMenuExeItem;
                                }
                                else
                                {
                                    dvMenuItemLeaf = dvMenuItemLeaf001;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside shared folders, an executable item is returned as a Clone(), not the
                // menu's own instance. Other item types are returned as they are.
                if (dvMenuItem is DVMenuExeItem)
                {
                    dvMenuItemLeaf = (dvMenuItem as DVMenuExeItem).Clone();
                }
                else
                {
                    dvMenuItemLeaf = dvMenuItem;
                }
            }
        }

        /// <summary>
        /// Gets DVMenuItem instance from query string
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="dvMenus"></param>
        /// <param name="qryStr"></param>
        /// <param name="bReloadSharedFolders"></param>
        /// <param name="dvMenu"></param>
        /// <param name="dvMenuSharedFolderItem"></param>
        /// <param name="dvMenuItem"></param>
        /// <param name="dvFileItem"></param>
        /// <param name="dvFileItemLeaf"></param>
        /// <param name="dvMenuItemLeaf"></param>
        public static void GetMenuItemFromQS(
            DVUser dvUser,
            DVMenuList dvMenus,
            NameValueCollection qryStr,
            bool bReloadSharedFolders,
            ref DVMenu dvMenu,
            ref DVMenuSharedFolderItem dvMenuSharedFolderItem,
            ref DVMenuItem dvMenuItem,
            ref DVFileItem dvFileItem,
            ref DVFileItem dvFileItemLeaf,
            ref DVMenuItem dvMenuItemLeaf)
        {
            // Same query-string lookup with the Display processing mode.
            GetMenuItemFromQS(
                dvUser,
                dvMenus,
                qryStr,
                bReloadSharedFolders,
                DWAsyncProcessMode.Display,
                ref dvMenu,
                ref dvMenuSharedFolderItem,
                ref dvMenuItem,
                ref dvFileItem,
                ref dvFileItemLeaf,
                ref dvMenuItemLeaf);
        }
        
        /// <summary>
        /// Gets DVMenuItem instance from query string
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="dvMenus"></param>
        /// <param name="qryStr"></param>
        /// <param name="bReloadSharedFolders"></param>
        /// <param name="mode">Async processing mode.</param>
        /// <param name="dvMenu"></param>
        /// <param name="dvMenuSharedFolderItem"></param>
        /// <param name="dvMenuItem"></param>
        /// <param name="dvFileItem"></param>
        /// <param name="dvFileItemLeaf"></param>
        /// <param name="dvMenuItemLeaf"></param>
        public static void GetMenuItemFromQS(
            DVUser dvUser,
            DVMenuList dvMenus,
            NameValueCollection qryStr,
            bool bReloadSharedFolders,
            DWAsyncProcessMode mode,
            ref DVMenu dvMenu,
            ref DVMenuSharedFolderItem dvMenuSharedFolderItem,
            ref DVMenuItem dvMenuItem,
            ref DVFileItem dvFileItem,
            ref DVFileItem dvFileItemLeaf,
            ref DVMenuItem dvMenuItemLeaf)
        {
            // Reads the same keys that BuildURLShortcutBase writes and delegates the object lookup
            // to GetMenuItem.
            GetMenuItem(
                dvUser,
                dvMenus,
                DVQS.GetMenuAlias(qryStr),
                DVQS.GetMenuItemId(qryStr),
                DVQS.GetRelativePath(qryStr),
                DVQS.GetType(qryStr),
                DVQS.GetItemType(qryStr),
                DVQS.GetItemName(qryStr),
                bReloadSharedFolders,
                mode,
                ref dvMenu,
                ref dvMenuSharedFolderItem,
                ref dvMenuItem,
                ref dvFileItem,
                ref dvFileItemLeaf,
                ref dvMenuItemLeaf);

            // Only executable leaves have parameters to fill from the query string.
            if (dvMenuItemLeaf is DVMenuExeItem)
            {
                DVMenuExeItem dvMenuExeItem = (DVMenuExeItem)dvMenuItemLeaf;
                // The parameter list is built first, so the loop below sees every parameter the
                // item defines.
                dvMenuExeItem.BuildParamsList(Global.GetVEMSubscriberID(HttpContext.Current.Session.SessionID), DWState.DVUser, DVSecurity.BuildDVPassword(Global.DWAuthMode, DWCookie.PWD), 30, false, true);

                List<DVParam> paramsToRemove = new List<DVParam>();
                // The decimal separators of every configured number format are passed along, so
                // numeric parameter values can be read with any of them.
                var numberSeparatorsList = Global.NumberSeparatorsList.Select(ns => ns.NumberDecimalSeparator).ToArray();
                for (int ii = 0; ii < dvMenuExeItem.Params.Count; ii++)
                {
                    string paramName = dvMenuExeItem.Params[ii].ParamName;
                    string paramValue = DVQS.GetParamValue(qryStr, dvMenuExeItem.Params[ii], numberSeparatorsList);
                    // A value found in the query string overwrites the parameter's value. A
                    // missing value leaves the parameter unchanged, apart from the types removed
                    // below.
                    if (paramValue != null)
                    {
                        dvMenuExeItem.Params[ii].SetValue(paramValue);
                    }
                    else
                    {
                        // Row number, form page, page size and job sequence parameters with no
                        // value in the URL are dropped rather than left with a placeholder value.
                        // They are collected first and removed after the loop, because removing
                        // inside the index loop would skip the next parameter.
                        if (dvMenuExeItem.Params[ii].TypeUpdate == DVParamTypeUpdate.ActualRowNumber
                            || dvMenuExeItem.Params[ii].TypeUpdate == DVParamTypeUpdate.FormPage
                            || dvMenuExeItem.Params[ii].TypeUpdate == DVParamTypeUpdate.PageSize
                            || dvMenuExeItem.Params[ii].TypeUpdate == DVParamTypeUpdate.JobSequence)
                        {
                            //don't update with n/a, ever
                            paramsToRemove.Add(dvMenuExeItem.Params[ii]);
                        }
                    }
                }
                foreach (DVParam toRemove in paramsToRemove)
                {
                    dvMenuExeItem.Params.Remove(toRemove);
                }
                paramsToRemove.Clear();
            }
        }

        /// <summary>
        /// Gets DWOutputFormat constant information from output format string
        /// </summary>
        /// <param name="qs">Query string</param>
        /// <param name="format">DWOutputFormat constant value</param>
        /// <param name="others">"Free" output format value</param>
        public static void GetOutputFormatFromQS(NameValueCollection qs, out DWOutputFormat format, out string others)
        {
            // A missing format gives None. PDF, HTML, HTML4, CUBXLSM and ROAMBI are matched in any
            // letter case, while the preview keyword must match exactly. For example, "pdf" gives
            // PDF, while "Xlsx" gives Others with others set to "Xlsx".
            string qsFormat = DVQS.GetFormat(qs);
            if (qsFormat != null)
            {
                switch (qsFormat.ToUpper())
                {
                    case "PDF":
                        format = DWOutputFormat.PDF;
                        others = null;
                        break;
                    case "HTML":
                    case "HTML4":
                        format = DWOutputFormat.HTML;
                        others = null;
                        break;
                    case "CUBXLSM":
                        format = DWOutputFormat.ExcelPT;
                        others = null;
                        break;
                    case "ROAMBI":
                        format = DWOutputFormat.ExcelRoambi;
                        others = null;
                        break;
                    default:
                        if (qsFormat == DVOutputFormatInfo.Preview)
                        {
                            format = DWOutputFormat.Preview;
                            others = null;
                        }
                        else
                        {
                            format = DWOutputFormat.Others;
                            others = qsFormat;
                        }
                        break;
                }
            }
            else
            {
                format = DWOutputFormat.None;
                others = null;
            }
        }

        /// <summary>
        /// Writes every parameter that is not at its default value, using the same filter as
        /// BuildURLShortcut but with no mode, format or exec handling.
        /// </summary>
        public static NameValueCollection BuildQueryStringForParametersValues(DVMenuExeItem dvMenuExeItem)
        {
            string[] paramsNames, paramsValues, paramsValuesWoConv;
            dvMenuExeItem.BuildParamsNamesValuesForURL(out paramsNames, out paramsValues, out paramsValuesWoConv);

            var queryString = HttpUtility.ParseQueryString(string.Empty);
            for (int ii = 0; ii < paramsValues.Length; ii++)
            {
                if (!dvMenuExeItem.IsParamValueDefaultValue(paramsValues[ii], paramsValuesWoConv[ii]))
                {
                    DVQS.SetParamValue(queryString, paramsValues[ii], paramsValuesWoConv[ii]);
                }
            }

            return queryString;
        }

        /// <summary>
        /// Formats the calendar date as 8 digits for a day file, 6 for a month file and 4 for a
        /// year file. Any other calendar file type leaves the mask null, so the method returns
        /// null.
        /// </summary>
        public static string GetYYYYMMDDDateFromFileItem(DVFileItem fileItem)
        {
            string yyyyMMdd = null;
            string mask = null;
            switch (fileItem.CalendarFileType)
            {
                case DVCalendarFileType.Day:
                    mask = "yyyyMMdd";
                    break;
                case DVCalendarFileType.Month:
                    mask = "yyyyMM";
                    break;
                case DVCalendarFileType.Year:
                    mask = "yyyy";
                    break;
            }
            if (mask != null)
            {
                yyyyMMdd = fileItem.CalendarDateTime.ToString(mask);
            }

            return yyyyMMdd;
        }
    }
}
