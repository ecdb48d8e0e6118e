/*
 * Turns menu selections into navigation URLs and turns query strings back into menu objects.
 * BuildURLShortcut first calls BuildURLShortcutBase to choose the target page and seed the menu
 * keys, then adds parameter values, output format and the exec flag. GetMenuItemFromQS reads the
 * same keys through DVQS and hands them to GetMenuItem, which finds the menu, the item, any
 * shared-folder file and the leaf item to run. For .xpt files it recurses into the item named by
 * the file's data-source URL. GetMenuItemFromQS then copies parameter values from the query onto
 * the resolved executable item. Smaller helpers build page titles, renumber file names, parse the
 * format keyword and format calendar dates. The only static state is a compiled regex; the rest
 * comes from Global settings, DWCookie, DWState and HttpContext.Current.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ServiceModel;
using Newtonsoft.Json;

using ZalviRo;
using ZalviRo.Data;
using ZalviRo.RENRINO;
using ZalviRo.RENRINO.BackwardCompatibility;
using ZalviRo.RENRINO.Projects;
using ZalviRo.RENRINO.Reports;
using ZalviRo.MS.OData.Server.Configuration;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.Web.UI.WebControls;
	
namespace DVWEB {
    public static class DWDisplay {

        // Fields.
        static Regex _rFileNum = new Regex("[0-9]+$", RegexOptions.Compiled);

        /// <summary>
        /// Returns true only when no parameter of the executable item is visible and at most one
        /// visible RadioButton is among the controls. Empty parameter and control lists give true.
        /// </summary>
        public static bool CanRun(DVBLL.DVMenuExeItem dvMenuExeItem, WebControl[] WebControls) {

            // There is the limitation in that the control displayed must be such that only the RadioButton control allows multiple instances of it to be displayed.

            for (int t = 0; t < dvMenuExeItem.Params.Count; t++) {
                // A single visible parameter is enough to refuse, so the loop stops at the first
                // one.
                if (dvMenuExeItem.Params[t].Visible) {
                    return false;
                }
            }

            int iRadioButtonControlCounter = 0;

            foreach (WebControl WebControl in WebControls) {

                // An exact type comparison, so controls of a class derived from RadioButton are
                // not counted.
                if (WebControl.GetType() == typeof(RadioButton) && WebControl.Visible) {
                    iRadioButtonControlCounter++;
                }

                // Checked after each control, so the method returns as soon as the second visible
                // radio button is seen.
                if (iRadioButtonControlCounter > 1) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// get htt url
        /// </summary>
        /// <param name="Context">The context.</param>
        /// <param name="Output">The output.</param>
        /// <returns></returns>
        public static string GetHttpUrl(HttpContext Context, string Output) {

            // The URL is the request's scheme, credentials, host and port, then the application
            // path, then the folder path returned by SetPath2 for the output's directory, then the
            // file name. Only the file name goes through Uri.EscapeUriString, so a space in it
            // becomes %20. The folder path is inserted exactly as SetPath2 returns it.
            string sPath = DVBLL.DVDocHelper.SetPath2(Context, Path.GetDirectoryName(Output), Global.PurgeDirKeepLast);
	        string sURL = ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Context.Request) + 
							        Context.Request.ApplicationPath +
							        "/" + sPath + "/" + Uri.EscapeUriString(Path.GetFileName(Output));
            // The current request's query string, rebuilt by DVQS.RebuildQS, is appended so the
            // file link carries the same parameters as the page that produced it.
            return sURL + DVBLL.DVQS.RebuildQS(Context.Request.QueryString);
        }

        /// <summary>
        /// Replaces the num file.
        /// </summary>
        /// <param name="FileName">Name of the file.</param>
        /// <param name="New">The new suffix.</param>
        /// <returns></returns>
        public static string ReplaceNumFile(string FileName, string New) {
            // Example: "C:\out\rep001.pdf" with New "002" gives dir "C:\out", ext ".pdf" and name
            // "rep002", so the result is "C:\out\rep002.pdf". Any exception from the Path or Regex
            // calls, for instance a null FileName or null New reaching Regex.Replace, makes the
            // method return null, so callers must check for null.
            try
            {
                string dir = System.IO.Path.GetDirectoryName(FileName);
                string ext = System.IO.Path.GetExtension(FileName);
                // Only the name without its extension is matched, so digits in the extension or in
                // the directory are never touched.
                FileName = _rFileNum.Replace(System.IO.Path.GetFileNameWithoutExtension(FileName), New);
                return System.IO.Path.Combine(dir, FileName + ext);
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Builds the page title.
        /// </summary>
        /// <returns></returns>
        public static string BuildPageTitle() {
            // The DefaultPageTitle resource is a format string whose {0} is filled with
            // Global.ProductName.
            return string.Format(Resources.Resources.DefaultPageTitle, Global.ProductName);
        }

        /// <summary>
        /// Builds the page title.
        /// </summary>
        /// <param name="subTitle">The sub title.</param>
/// <returns></returns>
        public static string BuildPageTitle(string subTitle) {
            string s = BuildPageTitle();
            // A null, empty or whitespace-only subtitle gives the base title alone. Otherwise " -
            // " and the subtitle are appended, so "Menus" gives "<title> - Menus".
            if (!string.IsNullOrWhiteSpace(subTitle)) {
                s += " - " + subTitle;
            }
            return s;
        }

        /// <summary>
        ///     Builds the URL shortcut.
        /// </summary>
        /// <param name="URLSchemeDomainAnPort">The URL scheme domain an port.</param>
        /// <param name="dvMenu">The dv menu.</param>
        /// <param name="dvMenuItem">The dv menu item.</param>
        /// <param name="dvFileItem">The dv file item.</param>
        /// <param name="dvMenuExeItem">The dv menu exe item.</param>
        /// <param name="exec">if set to <c>true</c> [exec].</param>
        /// <param name="mode">The shortcut mode.</param>
        /// <param name="outputFormatInfo">The output format info.</param>
        /// <returns></returns>
        public static string BuildURLShortcut(string URLSchemeDomainAnPort, DVBLL.DVMenu dvMenu, DVBLL.DVMenuItem dvMenuItem, DVBLL.DVFileItem dvFileItem, DVBLL.DVMenuExeItem dvMenuExeItem, bool exec, DWShortcutMode mode, DWOutputFormatInfo outputFormatInfo) {
            // Starts from an empty query collection and throws away the returned base. The URL is
            // the same one the full overload returns.
            string urlBase = "";
            // ParseQueryString on an empty string yields an empty, writable collection that the
            // DVQS setters can fill.
            NameValueCollection queryString = HttpUtility.ParseQueryString("");
            return BuildURLShortcut(URLSchemeDomainAnPort, dvMenu, dvMenuItem, dvFileItem, dvMenuExeItem, exec, mode, outputFormatInfo, ref queryString, out urlBase);
        }

        /// <summary>
        /// Builds the plain Standard-mode link to a menu, item or file without any executable item,
        /// then adds calendar keys. The returned string of the inner call is ignored, because the
        /// extra keys must be added to queryString before the URL is assembled again from urlBase.
        /// </summary>
        public static string BuildURLShortcutWithCalendarInfos(string URLSchemeDomainAnPort, DVBLL.DVMenu dvMenu, DVBLL.DVMenuItem dvMenuItem, DVBLL.DVFileItem dvFileItem, string YYYYMMDDDate, string fromViewType, bool calendarToolBar = false) {
            string urlBase = "";
            NameValueCollection queryString = HttpUtility.ParseQueryString("");
            BuildURLShortcut(URLSchemeDomainAnPort, dvMenu, dvMenuItem, dvFileItem, null, false, DWShortcutMode.Standard, null, ref queryString, out urlBase);
            // A null date or view type leaves that key out. calendarToolBar adds the nav key with
            // the value "2".
            if (YYYYMMDDDate != null)
                DVBLL.DVQS.SetDateItem(queryString, YYYYMMDDDate);
            if (fromViewType != null)
                DVBLL.DVQS.SetFromViewType(queryString, fromViewType);
            if (calendarToolBar)
                DVBLL.DVQS.SetNav(queryString, "2");
            return urlBase + DVBLL.DVQS.BuildQS(queryString);
        }

        /// <summary>
        ///     Builds the URL shortcut.
        /// </summary>
        /// <param name="URLSchemeDomainAnPort">The URL scheme domain an port.</param>
        /// <param name="dvMenu">The dv menu.</param>
        /// <param name="dvMenuItem">The dv menu item.</param>
        /// <param name="dvFileItem">The dv file item.</param>
        /// <param name="dvMenuExeItem">The dv menu exe item.</param>
        /// <param name="exec">if set to <c>true</c> [exec].</param>
        /// <param name="mode">The shortcut mode.</param>
        /// <param name="outputFormatInfo">The output format info.</param>
        /// <param name="queryString">The query string returned.</param>
        /// <param name="urlBase">The AMS menu base returned.</param>
        /// <returns></returns>
        public static string BuildURLShortcut(string URLSchemeDomainAnPort, DVBLL.DVMenu dvMenu, DVBLL.DVMenuItem dvMenuItem, DVBLL.DVFileItem dvFileItem, DVBLL.DVMenuExeItem dvMenuExeItem, bool exec, DWShortcutMode mode, DWOutputFormatInfo outputFormatInfo, ref NameValueCollection queryString, out string urlBase) {

            // urlBase is reset and then filled by BuildURLShortcutBase. queryString is passed by
            // ref because BuildURLShortcutBase may replace the whole collection, as it does for
            // URL items.
            urlBase = "";
            // Callers may pass null; a fresh empty collection gives the DVQS setters something to
            // write into.
            if(queryString == null)
                queryString = HttpUtility.ParseQueryString("");

            BuildURLShortcutBase(dvMenu, dvMenuItem, dvFileItem, mode, ref urlBase, ref queryString);

            Uri absoluteUrlBase;
            // An absolute base, such as a URL item's target or the .pbix report page, is kept as
            // it is. An app-relative base such as "~/Menus/Display.aspx" with the application at
            // "/app" becomes URLSchemeDomainAnPort + "/app/Menus/Display.aspx".
            if (!Uri.TryCreate(urlBase, UriKind.Absolute, out absoluteUrlBase))
                urlBase = URLSchemeDomainAnPort + VirtualPathUtility.ToAbsolute(urlBase);

            // Without an executable item the query holds only what BuildURLShortcutBase put there:
            // no parameters, format or exec flag.
            if (dvMenuExeItem != null) {

                string[] sQuerys;
                string[] sParamNamesForURL;
                string[] sParamValuesForURL;

                // The three arrays are parallel. The loop below also indexes dvMenuExeItem.Params
                // with the same i, so it relies on the arrays following the order of Params.
                dvMenuExeItem.BuildParamsNamesValuesForURL(out sQuerys, out sParamNamesForURL, out sParamValuesForURL);

                // Collects one QlikView script fragment per parameter; it is used only by the
                // QlikView branch that returns early below.
                string qlikViewParam = string.Empty;

                for (int i = 0; i < sParamNamesForURL.Length; i++) {
                    // Parameters still at their default value are left out of the URL entirely.
                    if (dvMenuExeItem.IsParamValueDefaultValue(sParamNamesForURL[i], sParamValuesForURL[i])) {
                        continue;
                    }
                    // The literal value is written when exec is set, when the mode is neither
                    // WebQuery nor QlikView, or when the parameter is ignored with an ignore value
                    // or has a non-empty ValueToUse. Because && binds tighter than ||, the last
                    // group reads (Ignore && IsValueIgnore()) || ValueToUse != "". Otherwise only
                    // the parameter's name is passed on below.
                    if (exec || (DWShortcutMode.WebQuery != mode && DWShortcutMode.QlikView != mode) || (dvMenuExeItem.Params[i].Ignore && dvMenuExeItem.Params[i].IsValueIgnore() || dvMenuExeItem.Params[i].ValueToUse != string.Empty)) {
                        DVBLL.DVQS.SetParamValue(queryString, sParamNamesForURL[i], sParamValuesForURL[i]);
                        continue;
                    }
                    // Only WebQuery and QlikView can reach this switch, since every other mode was
                    // handled by the condition above.
                    switch (mode) {
                        case DWShortcutMode.WebQuery:
                            DVBLL.DVQS.SetWebQueryParam(queryString, sParamNamesForURL[i]);
                            break;
                        case DWShortcutMode.QlikView:
                            // ZALVIRO_PNAME and ZALVIRO_PTITLE in the Global.QlikView_Param
                            // template are replaced by the parameter name and its sQuerys entry.
                            // The two-character sequence backslash-n in the template is turned
                            // into a real line break.
                            qlikViewParam += Global.QlikView_Param.Replace("ZALVIRO_PNAME", sParamNamesForURL[i]).Replace("ZALVIRO_PTITLE", sQuerys[i]).Replace("\\n", Environment.NewLine);
                            DVBLL.DVQS.SetQlikViewParam(queryString, sParamNamesForURL[i]);
                            break;
                    }
                }

                // Every non-Standard mode targets Query.ashx, whatever page BuildURLShortcutBase
                // chose, but keeps the menu keys already in the query.
                if (mode != DWShortcutMode.Standard) {
                    urlBase = URLSchemeDomainAnPort + VirtualPathUtility.ToAbsolute("~/Menus/Query.ashx");
                    
                    // The user id and password from the cookie are put into the query only when
                    // the authentication mode is not DataViewAuthent and
                    // Global.MiscShortcutsAllowedInZalviRoAuthent is set.
                    if (Global.DWAuthMode != DVBLL.DVSecurity.AuthMode.DataViewAuthent && Global.MiscShortcutsAllowedInZalviRoAuthent) {
                        DVBLL.DVQS.SetUid(queryString, DWCookie.UID);
                        DVBLL.DVQS.SetPwd(queryString, DWCookie.PWD);
                    }

                    // Each mode sets its own format keyword. WebQuery and QlikView also pass the
                    // language formats from the cookie.
                    switch (mode) {
                        case DWShortcutMode.WebQuery:
                            DVBLL.DVQS.SetLanguage(queryString, DWCookie.LanguageFormats);
                            DVBLL.DVQS.SetFormat(queryString, DVBLL.DVOutputFormatInfo.WebQuery);
                            break;
                        case DWShortcutMode.GoogleDataTable:
                            DVBLL.DVQS.SetFormat(queryString, DVBLL.DVOutputFormatInfo.GoogleDataTable);
                            break;
                        case DWShortcutMode.QlikView:
                            DVBLL.DVQS.SetLanguage(queryString, DWCookie.LanguageFormats);
                            DVBLL.DVQS.SetFormat(queryString, DVBLL.DVOutputFormatInfo.WebQuery);
                            // QlikView returns a script rather than a URL: the collected parameter
                            // fragments, followed by the QlikView_Exec template with ZALVIRO_URL
                            // replaced by the full query URL. Backslash-n sequences in the
                            // template become line breaks.
                            string qlikViewUrl = urlBase + DVBLL.DVQS.BuildQS(queryString);
                            string qlikViewExec = Global.QlikView_Exec.Replace("ZALVIRO_URL", qlikViewUrl);
                            return qlikViewParam + qlikViewExec.Replace("\\n", Environment.NewLine);
                        case DWShortcutMode.AtomFeed:
                            DVBLL.DVQS.SetFormat(queryString, DVBLL.DVOutputFormatInfo.Atom);
                            break;
                        case DWShortcutMode.PivotDataTable:
                            DVBLL.DVQS.SetFormat(queryString, DVBLL.DVOutputFormatInfo.PivotDataTable);
                            break;
                        case DWShortcutMode.REST:
                            DVBLL.DVQS.SetFormat(queryString, DVBLL.DVOutputFormatInfo.REST);
                            break;
                    }

                } else {
                    // Standard mode sets a format only when one is supplied, and sets options only
                    // when they are non-empty. The exec flag is always written, as "1" or "0".
                    if (outputFormatInfo != null) {
                        DVBLL.DVQS.SetFormat(queryString, outputFormatInfo.FormatKeyword);
                        if (!string.IsNullOrEmpty(outputFormatInfo.FormatOptions))
                            DVBLL.DVQS.SetOptions(queryString, outputFormatInfo.FormatOptions);
                    }

                    if (exec) {
                        DVBLL.DVQS.SetExec(queryString, "1");
                    } else {
                        DVBLL.DVQS.SetExec(queryString, "0");
                    }
                }
            }

            // Non-QlikView modes and items without an executable part all end here, with the base
            // followed by the query built by DVQS.BuildQS.
            return urlBase + DVBLL.DVQS.BuildQS(queryString);
        }

        /// <summary>
        /// Chooses the page for a menu, item or file and seeds the query with the keys GetMenuItem
        /// reads back. Without an item the page is Menu.aspx with only the menu key. A non-null
        /// dvFileItem requires dvMenuItem to be a DVMenuSharedFolderItem, since the cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        public static void BuildURLShortcutBase(DVBLL.DVMenu dvMenu, DVBLL.DVMenuItem dvMenuItem, DVBLL.DVFileItem dvFileItem, DWShortcutMode mode, ref string urlBase, ref NameValueCollection queryString) {

            // Typed as object because the leaf is either a DVFileItem or a DVMenuItem, and
            // GetNodeType accepts both.
            object dvMenuItemLeaf = null;

            urlBase = "~/Menus/Menu.aspx";
            if (queryString == null)
                queryString = HttpUtility.ParseQueryString("");

            // Drops any exec key left in a reused collection. BuildURLShortcut writes exec again
            // for Standard executable items.
            DVBLL.DVQS.RemoveExec(queryString);

            // The menu is identified by its Description; GetMenuItem looks a menu up by
            // description first and falls back to its alias.
            DVBLL.DVQS.SetMenuAlias(queryString, dvMenu.Description);

            if (dvMenuItem == null)
                return;

            DVBLL.DVQS.SetMenuItemId(queryString, dvMenuItem.Id.ToString());
            if (dvFileItem != null) {
                DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVBLL.DVMenuSharedFolderItem)dvMenuItem;
                if (dvMenuSharedFolderItem.IsGroupSharedFolder) {
                    // Group shared folders prefix the folder alias, so alias "Sales" and RelPath
                    // "q1/r.pdf" give "Sales/q1/r.pdf". GetMenuItem removes that first component
                    // again before looking up the file.
                    DVBLL.DVQS.SetRelativePath(queryString, dvMenuSharedFolderItem.Alias + '/' + dvFileItem.RelPath);
                } else {
                    DVBLL.DVQS.SetRelativePath(queryString, dvFileItem.RelPath);
                }
                dvMenuItemLeaf = dvFileItem;
            } else {
                dvMenuItemLeaf = dvMenuItem;
            }

            // The base is cleared so that the node type alone decides it; every case below,
            // including the default, assigns a value.
            urlBase = "";
            switch (DWMenuItems.GetNodeType(dvMenuItemLeaf)) {
                case DWMenuItems.NodeType.SharedFolder:
                    DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem1 = (DVBLL.DVMenuSharedFolderItem)dvMenuItemLeaf;
                    // When the leaf is itself a group shared folder, no file path was set earlier,
                    // and the folder's Text becomes the relative path.
                    if (dvMenuSharedFolderItem1.IsGroupSharedFolder)
                        DVBLL.DVQS.SetRelativePath(queryString, dvMenuSharedFolderItem1.Text);
                    if (dvMenuSharedFolderItem1.ShowAsCalendar) {
                        urlBase = "~/Menus/MenuCalendarSharedFolder.aspx";
                    } else {
                        urlBase = "~/Menus/MenuShareFolder.aspx";
                    }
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
                    // For Vision file types the keys type "vision", the item type and the display
                    // name are added. GetMenuItem reads these back through typeS, itemType and
                    // itemName.
                    DVBLL.DVFileItem fileItem = (DVBLL.DVFileItem)dvMenuItemLeaf;
                    switch (fileItem.Type) {
                        case DVBLL.DVFileItemType.CalendarSharedFolderG:
                        case DVBLL.DVFileItemType.CalendarSharedFolder:
                            // Casts dvMenuItem, the shared folder that owns the file, not the file
                            // leaf itself.
                            DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem2 = (DVBLL.DVMenuSharedFolderItem)dvMenuItem;
                            if (dvMenuSharedFolderItem2.ShowAsCalendar) {
                                urlBase = "~/Menus/MenuCalendarSharedFolder.aspx";
                            } else {
                                urlBase = "~/Menus/MenuItemFileFolder.aspx";
                            }
                            break;
                        case DVBLL.DVFileItemType.WebForwardLinkFolder:
                            urlBase = "~/Menus/WFVFolder.aspx";
                            break;
                        case DVBLL.DVFileItemType.VisionReport:
                        case DVBLL.DVFileItemType.VisionReportBook:
                        case DVBLL.DVFileItemType.VisionPivot:
                            urlBase = "~/Menus/WFVFolder.aspx";
                            DVBLL.DVQS.SetType(queryString, "vision");
                            DVBLL.DVQS.SetItemType(queryString, fileItem.Type);
                            DVBLL.DVQS.SetItemName(queryString, fileItem.DisplayName);
                            break;
                        case DVBLL.DVFileItemType.VisionDataView:
                        case DVBLL.DVFileItemType.VisionDataViewLinkedFile:
                        case DVBLL.DVFileItemType.VisionDataViewOlap:
                        case DVBLL.DVFileItemType.VisionCubeExcelV14:
                        case DVBLL.DVFileItemType.PQT:
                        case DVBLL.DVFileItemType.PQT_:
                            urlBase = "~/Menus/ShowParameters.aspx";
                            DVBLL.DVQS.SetType(queryString, "vision");
                            DVBLL.DVQS.SetItemType(queryString, fileItem.Type);
                            DVBLL.DVQS.SetItemName(queryString, fileItem.DisplayName);
                            break;
                        default:
                            // Other file types choose by extension in Standard mode. Any other
                            // mode targets Query.ashx.
                            switch (mode) {
                                case DWShortcutMode.Standard:
                                    // The extension is lower-cased, so ".PBIX" also matches. A
                                    // RelPath without an extension gives "" and falls to
                                    // Display.aspx.
                                    switch (Path.GetExtension(fileItem.RelPath).ToLower()) {
                                        case ".xpt":
                                            urlBase = "~/Menus/ShowParameters.aspx";
                                            break;
                                        case ".pbix":
                                            if (Global.EnablePBIXFileDisplay ) {
                                                urlBase = new Uri(ZalviRo.ZalviroUri.GetUriToUseToBuildSchemeUserPaswordHostAndPort(HttpContext.Current.Request), "ShowPBIReport.aspx").AbsoluteUri;
                                                break;
                                            }
                                            // With PBIX display disabled, .pbix files are treated
                                            // like any other file.
                                            urlBase = "~/Menus/Display.aspx";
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
                    // The target comes from BuildSSDOEMURL using the current request's host and
                    // port and is split at the first '?'. The part after it replaces the whole
                    // query collection, discarding the menu and item keys set above. A target
                    // ending in '?' gives an empty collection, and a target without '?' clears the
                    // collection.
                    string s = ((DVBLL.DVMenuURLItem)dvMenuItemLeaf).BuildSSDOEMURL(HttpContext.Current.Request.Url.Host, HttpContext.Current.Request.Url.Port);
                    int iIndexSep = s.IndexOf('?');
                    if (iIndexSep > -1) {
                        urlBase = s.Substring(0, iIndexSep);
                        if (iIndexSep < s.Length) {
                            queryString = HttpUtility.ParseQueryString(s.Substring(iIndexSep + 1));
                        } else {
                            queryString.Clear();
                        }
                    } else {
                        urlBase = s;
                        queryString.Clear();
                    }
                    break;
                // Parameterized item kinds open ShowParameters.aspx, static kinds open
                // Display.aspx, and EBIS and DSV items go to Download.ashx.
                case DWMenuItems.NodeType.Query:
                case DWMenuItems.NodeType.Report:
                case DWMenuItems.NodeType.Pivot:
                case DWMenuItems.NodeType.Cube:
                case DWMenuItems.NodeType.ReportBook:
                case DWMenuItems.NodeType.CubeOlap:
                    urlBase = "~/Menus/ShowParameters.aspx";
                    break;
                case DWMenuItems.NodeType.StaticQuery:
                case DWMenuItems.NodeType.StaticReport:
                case DWMenuItems.NodeType.StaticCube:
                    urlBase = "~/Menus/Display.aspx";
                    break;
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
        /// Gets the menu item.
        /// </summary>
        /// <param name="dvUser">The dv user.</param>
        /// <param name="dvMenus">The dv menus.</param>
        /// <param name="menuAlias">The menu alias.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="typeS">The item type as string</param>
        /// <param name="itemType">The item type</param>
        /// <param name="itemName">The menu item name</param>
        /// <param name="bReloadSharedFolders">if set to <c>true</c> the shared folders' contents are reloaded from the root directory during the process.</param>
        /// <param name="dvMenu">The dv menu returned.</param>
        /// <param name="dvMenuSharedFolderItem">The dv menu shared folder item returned.</param>
        /// <param name="dvMenuItem">The dv menu item returned.</param>
        /// <param name="dvFileItem">The dv file item returned.</param>
        /// <param name="dvFileItemLeaf">The dv file item leaf returned.</param>
        public static void GetMenuItem(DVBLL.DVUser dvUser, DVBLL.DVMenuList dvMenus, string menuAlias, string itemId, string relativePath, string typeS, string itemType, string itemName, bool bReloadSharedFolders, ref DVBLL.DVMenu dvMenu, ref DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem, ref DVBLL.DVMenuItem dvMenuItem, ref DVBLL.DVFileItem dvFileItem, ref DVBLL.DVFileItem dvFileItemLeaf, ref DVBLL.DVMenuItem dvMenuItemLeaf){

            // Same lookup with the Display mode.
            GetMenuItem(dvUser, dvMenus, menuAlias, itemId, relativePath, typeS, itemType, itemName, bReloadSharedFolders, DWAsyncProcessMode.Display, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemLeaf, ref dvMenuItemLeaf);
        }

        /// <summary>
        /// Gets the menu item.
        /// </summary>
        /// <param name="dvUser">The dv user.</param>
        /// <param name="dvMenus">The dv menus.</param>
        /// <param name="menuAlias">The menu alias.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="typeS">The item type as string</param>
        /// <param name="itemType">The item type</param>
        /// <param name="itemName">The menu item name</param>
        /// <param name="bReloadSharedFolders">if set to <c>true</c> the shared folders' contents are reloaded from the root directory during the process.</param>
        /// <param name="mode">The Download or Save mode.</param>
        /// <param name="dvMenu">The dv menu returned.</param>
        /// <param name="dvMenuSharedFolderItem">The dv menu shared folder item returned.</param>
        /// <param name="dvMenuItem">The dv menu item returned.</param>
        /// <param name="dvFileItem">The dv file item returned.</param>
        /// <param name="dvFileItemLeaf">The dv file item leaf returned.</param>
        /// <param name="dvMenuItemLeaf">The dv menu item leaf returned.</param>
        public static void GetMenuItem(DVBLL.DVUser dvUser, DVBLL.DVMenuList dvMenus, string menuAlias, string itemId, string relativePath, string typeS, string itemType, string itemName, bool bReloadSharedFolders, DWAsyncProcessMode mode, ref DVBLL.DVMenu dvMenu, ref DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem, ref DVBLL.DVMenuItem dvMenuItem, ref DVBLL.DVFileItem dvFileItem, ref DVBLL.DVFileItem dvFileItemLeaf, ref DVBLL.DVMenuItem dvMenuItemLeaf) {
            // Resolves in stages: the menu by description, then by alias; the item by id and path;
            // then, for shared folders, the file and the leaf to run. The ref outputs are only
            // assigned on the paths that find them, so callers start them at null, as the
            // recursive call below does.
            dvMenu = dvMenus.FindByDescription(menuAlias);

            if (dvMenu == null) {
                dvMenu = dvMenus.FindByAlias(menuAlias);
            }

            // A plain Exception with a message, thrown when neither lookup finds the menu.
            if (dvMenu == null) {
                throw new Exception("The menu is not valid!");
            }

            long lItemId = 0;
            // A menu-only request returns with just dvMenu set.
            if (itemId == null) {
                return;
            }

            // long.Parse throws FormatException for non-numeric ids and OverflowException for
            // values outside the long range; neither is caught here.
            lItemId = long.Parse(itemId);

            dvMenuItem = dvMenu.GetMenuItem(lItemId, relativePath);

            if (dvMenuItem == null) {
                throw new Exception("The menu item is not valid!");
            }

            // An exact type check, so a subclass of DVMenuSharedFolderItem is not treated as a
            // shared folder here.
            if (dvMenuItem.GetType() == typeof(DVBLL.DVMenuSharedFolderItem)) {
                dvMenuSharedFolderItem = (DVBLL.DVMenuSharedFolderItem)dvMenuItem;
            }

            // A shared folder requested without a relative path takes the else branch, and the
            // folder item itself becomes the leaf.
            if (dvMenuSharedFolderItem != null && relativePath != null) {

                // Group folder paths carry the folder alias as their first component, added by
                // BuildURLShortcutBase. Component 0 is removed and backslashes are turned into
                // forward slashes.
                if (dvMenuSharedFolderItem.IsGroupSharedFolder)
                    relativePath = DVBLL.DVMenuSharedFolderItem.PathRemoveComponent(relativePath, 0).Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

                // The first lookup uses the caller's reload flag. A miss without reload is retried
                // with reload, so a file added after the folder was cached is still found.
                dvFileItem = dvMenuSharedFolderItem.GetMenuItem(relativePath, dvUser, bReloadSharedFolders);

                if (!bReloadSharedFolders && dvFileItem == null) {
                    dvFileItem = dvMenuSharedFolderItem.GetMenuItem(relativePath, dvUser, true);
                }

                if (dvFileItem != null) {

                    // WebForwardLink folders are expanded with GetWFVItems unless the folder shows
                    // Vision item types as subdirectories.
                    if (DVBLL.DVFileItemType.WebForwardLinkFolder == dvFileItem.Type && ! dvMenuSharedFolderItem.ShowVisionItemTypeAsSubdirectory)
                        dvMenuSharedFolderItem.GetWFVItems(dvUser, dvFileItem);
		                
                    // typeS "vision" or "v" is compared case-insensitively. itemType must then be
                    // a number, since long.Parse throws on null or non-numeric text. The enum cast
                    // does not check the value, so an undefined number takes the default branch.
                    if (typeS != null && (typeS.ToLower() == "vision" || typeS.ToLower() == "v")) {
                        DVBLL.DVFileItemType ffiType = (DVBLL.DVFileItemType) long.Parse(itemType);
                        switch (ffiType) {
                            case DVBLL.DVFileItemType.VisionReport:
                            case DVBLL.DVFileItemType.VisionReportBook:
                            case DVBLL.DVFileItemType.VisionPivot:                            
                                // Report, book and pivot types get a folder leaf and no executable
                                // item.
                                dvFileItemLeaf = dvMenuSharedFolderItem.GetFolderItemFromWFV(dvUser, dvFileItem, ffiType);
                                break;
                            case DVBLL.DVFileItemType.VisionDataView:
                            case DVBLL.DVFileItemType.VisionDataViewLinkedFile:                            
                            case DVBLL.DVFileItemType.VisionDataViewOlap:
                            case DVBLL.DVFileItemType.VisionCubeExcelV14:
                            case DVBLL.DVFileItemType.PQT:
                            case DVBLL.DVFileItemType.PQT_:
                                // Data-view types reuse the executable item cached in DWState only
                                // when no reload was asked and the cached file path, item type and
                                // query name all match. Otherwise a new item is built by
                                // GetDVMenuExeItem.
                                dvFileItemLeaf = dvMenuSharedFolderItem.GetFileItemFromWFV(dvUser, dvFileItem, itemName, ffiType);
                                DVBLL.DVMenuExeItem cachedDVMenuExeItem = DWState.GetMenuExeItem(System.Web.HttpContext.Current, menuAlias, itemId, relativePath, itemType, itemName);
                                // The cached D7VEMItemType and the requested DVFileItemType are
                                // different enums, so they are compared by their numeric values.
                                if (!bReloadSharedFolders && cachedDVMenuExeItem != null && cachedDVMenuExeItem.FileName == dvMenuSharedFolderItem.GetFullFilePath(dvFileItem.FileName, false) && (int)cachedDVMenuExeItem.D7VEMItemType == (int)ffiType && cachedDVMenuExeItem.QueryName == itemName) {
                                    dvMenuItemLeaf = cachedDVMenuExeItem;
                                } else {
                                    dvMenuItemLeaf = dvMenuSharedFolderItem.GetDVMenuExeItem(dvUser, DWCookie.PWD, 30, dvFileItemLeaf);
                                }
                                break;
                            default:
                                dvFileItemLeaf = dvMenuSharedFolderItem.GetFileItemFromWFV(dvUser, dvFileItem, itemName, ffiType);
                                break;
                        }
                    } else {
                        // Requests without the Vision type use the file itself as the leaf.
                        dvFileItemLeaf = dvFileItem;
                    }

                    // Applies to .xpt files except in Send mode. The comparison is exact, so
                    // ".XPT" does not match. A cached item is reused when it has the same path, a
                    // Text equal to the file name and the Report type. Otherwise the XML file is
                    // read and the item it points to is resolved.
                    if (DWAsyncProcessMode.Send != mode && ".xpt" == dvFileItem.Extension) {
                        string sFilePath = dvMenuSharedFolderItem.GetFilePath(dvFileItem);
                        DVBLL.DVMenuExeItem cachedDVMenuExeItem = DWState.GetMenuExeItem(System.Web.HttpContext.Current, menuAlias, itemId, relativePath, itemType, itemName);
                        if (!bReloadSharedFolders && cachedDVMenuExeItem != null && ((DVBLL.DVMenuItem)cachedDVMenuExeItem).ItemPath == dvFileItem.ItemPath && ((DVBLL.DVMenuItem)cachedDVMenuExeItem).Text == dvFileItem.FileName && cachedDVMenuExeItem.D7VEMItemType == DVBLL.D7VEMMenuItemType.Report) {
                            dvMenuItemLeaf = cachedDVMenuExeItem;
                        } else {
                            XmlDocument xQuery = new XmlDocument();
                            // A null XmlResolver stops Load from fetching external DTDs or
                            // entities.
                            xQuery.XmlResolver = null;
                            xQuery.Load(sFilePath);
                            XmlNode xUrl = xQuery.SelectSingleNode("/document/dataSource/url");
                            if (xUrl != null) {
                                string sUrl = xUrl.InnerText;
                                NameValueCollection qsURL =

                                    HttpUtility.ParseQueryString(sUrl.Substring(sUrl.IndexOf("?") + 1));
                                DVBLL.DVMenu sdvMenu = null;
                                DVBLL.DVMenuSharedFolderItem sdvMenuSharedFolderItem = null;
                                DVBLL.DVMenuItem sdvMenuItem = null;
                                DVBLL.DVFileItem sdvFileItem = null;
                                DVBLL.DVFileItem sdvFileItemLeaf = null;
                                DVBLL.DVMenuItem sdvMenuItemLeaf = null;
                                // A nested lookup, in Display mode and without reload, for the
                                // item named by the data-source URL's query keys.
                                GetMenuItem(dvUser, dvMenus, DVBLL.DVQS.GetMenuAlias(qsURL), DVBLL.DVQS.GetMenuItemId(qsURL), DVBLL.DVQS.GetRelativePath(qsURL), DVBLL.DVQS.GetType(qsURL), DVBLL.DVQS.GetItemType(qsURL), DVBLL.DVQS.GetItemName(qsURL), false, ref sdvMenu, ref sdvMenuSharedFolderItem, ref sdvMenuItem, ref sdvFileItem, ref sdvFileItemLeaf, ref sdvMenuItemLeaf);
                                if (sdvMenuItemLeaf is DVBLL.DVMenuExeItem) {
                                    // The clone keeps these changes off the object returned by the
                                    // nested lookup. It is limited to pivot-table output, and the
                                    // .xpt file's path and name are written into it so the cache
                                    // check above can match it on a later request.
                                    DVBLL.DVMenuExeItem dvMenuExeItem = ((DVBLL.DVMenuExeItem)sdvMenuItemLeaf).Clone();
                                    dvMenuExeItem.PDF = false;
                                    dvMenuExeItem.HTML = false;
                                    dvMenuExeItem.Formats = new string[] { DVBLL.DVOutputFormatInfo.PivotDataTable };
                                    dvMenuExeItem.ItemPath = dvFileItem.ItemPath;
                                    dvMenuExeItem.Text = dvFileItem.FileName;
                                    dvMenuItemLeaf = dvMenuExeItem;
                                } else {
                                    dvMenuItemLeaf = sdvMenuItemLeaf;
                                }
                            }

                        }
                    }
                }
                
            } else {
                // Executable items are cloned because GetMenuItemFromQS later sets parameter
                // values on the leaf and removes parameters from it. Without the clone those
                // changes would reach the menu's own item.
                if (dvMenuItem is DVBLL.DVMenuExeItem) {
                    dvMenuItemLeaf = ((DVBLL.DVMenuExeItem)dvMenuItem).Clone();
                } else {
                    dvMenuItemLeaf = dvMenuItem;
                }
            }
        }

        /// <summary>
        /// Parses and paths the request into the DVBLL.2.
        /// </summary>
        /// <param name="dvUser">The dv user.</param>
        /// <param name="dvMenus">The dv menus.</param>
        /// <param name="qryStr">The query string request.</param>
        /// <param name="bReloadSharedFolders">if set to <c>true</c> the shared folders' contents are reloaded from the root directory during the process.</param>
        /// <param name="dvMenu">The dv menu returned.</param>
        /// <param name="dvMenuSharedFolderItem">The dv menu shared folder item returned.</param>
        /// <param name="dvMenuItem">The dv menu item returned.</param>
        /// <param name="dvFileItem">The dv file item returned.</param>
        /// <param name="dvFileItemLeaf">The dv file item leaf returned.</param>
        /// <param name="dvMenuItemLeaf">The selected dv menu item returned.</param>
        public static void GetMenuItemFromQS(DVBLL.DVUser dvUser, DVBLL.DVMenuList dvMenus, System.Collections.Specialized.NameValueCollection qryStr, bool bReloadSharedFolders, ref DVBLL.DVMenu dvMenu, ref DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem, ref DVBLL.DVMenuItem dvMenuItem, ref DVBLL.DVFileItem dvFileItem, ref DVBLL.DVFileItem dvFileItemLeaf, ref DVBLL.DVMenuItem dvMenuItemLeaf) {

            // Same as the overload below, with the Display mode.
            GetMenuItemFromQS(dvUser, dvMenus, qryStr, bReloadSharedFolders, DWAsyncProcessMode.Display, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemLeaf, ref dvMenuItemLeaf);
        }

        /// <summary>
        /// Parses and paths the request into the DVBLL.2.
        /// </summary>
        /// <param name="dvUser">The dv user.</param>
        /// <param name="dvMenus">The dv menus.</param>
        /// <param name="qryStr">The query string request.</param>
        /// <param name="bReloadSharedFolders">if set to <c>true</c> the shared folders' contents are reloaded from the root directory during the process.</param>
        /// <param name="mode">The Download or Save mode.</param>
        /// <param name="dvMenu">The dv menu returned.</param>
        /// <param name="dvMenuSharedFolderItem">The dv menu shared folder item returned.</param>
        /// <param name="dvMenuItem">The dv menu item returned.</param>
        /// <param name="dvFileItem">The dv file item returned.</param>
        /// <param name="dvFileItemLeaf">The dv file item leaf returned.</param>
        /// <param name="dvMenuItemLeaf">The selected dv menu item returned.</param>
        public static void GetMenuItemFromQS(DVBLL.DVUser dvUser, DVBLL.DVMenuList dvMenus, System.Collections.Specialized.NameValueCollection qryStr, bool bReloadSharedFolders, DWAsyncProcessMode mode, ref DVBLL.DVMenu dvMenu, ref DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem, ref DVBLL.DVMenuItem dvMenuItem, ref DVBLL.DVFileItem dvFileItem, ref DVBLL.DVFileItem dvFileItemLeaf, ref DVBLL.DVMenuItem dvMenuItemLeaf) {

            // Resolves the item from the keys in the query, then applies the query's parameter
            // values to an executable leaf. A parameter with no value in the query is removed when
            // its update type is Not, DataSource, Button or ButtonRefresh. Other parameters keep
            // the value BuildParamsList gave them.
            GetMenuItem(dvUser, dvMenus, DVBLL.DVQS.GetMenuAlias(qryStr), DVBLL.DVQS.GetMenuItemId(qryStr), DVBLL.DVQS.GetRelativePath(qryStr), DVBLL.DVQS.GetType(qryStr), DVBLL.DVQS.GetItemType(qryStr), DVBLL.DVQS.GetItemName(qryStr), bReloadSharedFolders, mode, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemLeaf, ref dvMenuItemLeaf);

            //Remove here params that shouldn't be in the where clause.
            if (dvMenuItemLeaf is DVBLL.DVMenuExeItem) {
                DVBLL.DVMenuExeItem dvMenuExeItem = (DVBLL.DVMenuExeItem)dvMenuItemLeaf;

                dvMenuExeItem.BuildParamsList(Global.GetVEMSubscriberID(HttpContext.Current.Session.SessionID), DWState.DVUser, DVBLL.DVSecurity.BuildDVPassword(Global.DWAuthMode, DWCookie.PWD), 30, false, true); //Could be in the session, but rather to avoid a second timeout, this is build again.

                List<DVBLL.DVParam> pListRemove = new List<DVBLL.DVParam>();
                // The decimal separators of every configured number format are passed to
                // GetParamValue along with each parameter.
                string[] sNumSeps = Global.NumberSeparatorsList.Select(nd => nd.NumberDecimalSeparator).ToArray();
                for (int i = 0; i < dvMenuExeItem.Params.Count; i++) {
                    string sParamName = dvMenuExeItem.Params[i].ParamName;
                    string sParamValue = DVBLL.DVQS.GetParamValue(qryStr, dvMenuExeItem.Params[i], sNumSeps);
                    if (sParamValue != null) {
                        dvMenuExeItem.Params[i].SetValue(sParamValue);
                    } else {
                        if (dvMenuExeItem.Params[i].TypeUpdate == DVBLL.DVParamTypeUpdate.Not || dvMenuExeItem.Params[i].TypeUpdate == DVBLL.DVParamTypeUpdate.DataSource || dvMenuExeItem.Params[i].TypeUpdate == DVBLL.DVParamTypeUpdate.Button || dvMenuExeItem.Params[i].TypeUpdate == DVBLL.DVParamTypeUpdate.ButtonRefresh)
                            pListRemove.Add(dvMenuExeItem.Params[i]);
                    }
                }

                // Removal waits until after the index loop, since removing inside it would shift
                // the list and skip the next parameter.
                foreach (DVBLL.DVParam pRemove in pListRemove) {
                    dvMenuExeItem.Params.Remove(pRemove);
                }
                pListRemove.Clear();
            }
        }

        /// <summary>
        /// "pdf", "HTML", "html4", "CUBXLSM" and "roambi" are matched case-insensitively. The
        /// Preview keyword must match DVOutputFormatInfo.Preview exactly. Any other value, for
        /// example "csv", gives Others with "csv" in others. A missing format gives None.
        /// </summary>
        public static void GetOutputFormatFromQS(NameValueCollection qs, out DWOutputFormat format, out string others) {
            string f = DVBLL.DVQS.GetFormat(qs);
            if (f != null) {
                switch (f.ToUpper()) {
                    case "PDF":
                        format = DWOutputFormat.PDF;
                        others = null;
                        return;
                    case "HTML":
                    case "HTML4":
                        format = DWOutputFormat.HTML;
                        others = null;
                        return;
                    case "CUBXLSM":
                        format = DWOutputFormat.ExcelPT;
                        others = null;
                        return;
                    case "ROAMBI":
                        format = DWOutputFormat.ExcelRoambi;
                        others = null;
                        return;
                }
                if (f == DVBLL.DVOutputFormatInfo.Preview) {
                    format = DWOutputFormat.Preview;
                    others = null;
                    return;
                }
                format = DWOutputFormat.Others;
                others = f;
            } else {
                format = DWOutputFormat.None;
                others = null;
            }
        }

        /// <summary>
        /// Builds the query string for parameters values.
        /// </summary>
        /// <param name="dvMenuExeItem">The dv menu exe item.</param>
        /// <returns></returns>
        public static NameValueCollection BuildQueryStringForParametersValues(DVBLL.DVMenuExeItem dvMenuExeItem) {

            // Builds a new collection holding only the parameters whose values differ from their
            // defaults, with no mode, format or exec keys.
            string[] sQuerys;
            string[] sParamNamesForURL;
            string[] sParamValuesForURL;

            dvMenuExeItem.BuildParamsNamesValuesForURL(out sQuerys, out sParamNamesForURL, out sParamValuesForURL);

            NameValueCollection queryStringBase;

            queryStringBase = System.Web.HttpUtility.ParseQueryString(string.Empty);

            for (int i = 0; i < sParamNamesForURL.Length; i++) {
                if (dvMenuExeItem.IsParamValueDefaultValue(sParamNamesForURL[i], sParamValuesForURL[i]))
                    continue;

                DVBLL.DVQS.SetParamValue(queryStringBase, sParamNamesForURL[i], sParamValuesForURL[i]);
            }

            return queryStringBase;
        }

        /// <summary>
        /// Gets the YYYY MM DD date from file item.
        /// </summary>
        /// <param name="fileItem">The file item.</param>
        /// <returns></returns>
        public static string GetYYYYMMDDDateFromFileItem(DVBLL.DVFileItem fileItem) {
            // Day items give eight digits (year, month, day), month items give six (year, month)
            // and year items give four. Any other calendar type returns null.
            string folderYYYYMMDD = null;
            string dateFormat = null;
            
            switch (fileItem.CalendarFileType) {
                case DVBLL.DVCalendarFileType.Day:
                    dateFormat = "yyyyMMdd";
                    break;
                case DVBLL.DVCalendarFileType.Month:
                    dateFormat = "yyyyMM";
                    break;
                case DVBLL.DVCalendarFileType.Year:
                    dateFormat = "yyyy";
                    break;
            }

            if (dateFormat != null) {
                folderYYYYMMDD = fileItem.CalendarDateTime.ToString(dateFormat);
            }

            return folderYYYYMMDD;
        }

    }//class
}//namespace
