/*
 * Starts, tracks and completes asynchronous web requests for menu items. Begin resolves the query
 * string to a menu item and routes it by node type to a dynamic execution, a file or static file
 * open, or an external launcher, and it turns any failure into an error result through Fail.
 * Dynamic executions are stored in Global.AsyncProcessCache under the user and query string, so
 * BeginOrWait, Cancel, Reset, Status and Error can find the same running process later. When the
 * request completes, Display, Send or Download picks a renderer with GetIDWData and passes its
 * callbacks to End, which calls the one that matches the result status.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.IO;
using System.Collections.Specialized;
using System.Diagnostics;
using DVBLL;

namespace DVWEB {
    public static class DWAsyncProcess {
        /// <summary>
        /// Runs a menu executable item. The process parameters are filled from the query string
        /// with defaults: an empty or missing sheet becomes the resource default sheet name, and an
        /// empty or missing cell becomes "A1". The language falls back to the cookie formats only
        /// when it is null, so an empty language string is kept as given. The full query string
        /// text becomes the process ID. The started process is cached so that later calls with the
        /// same user and query string reach it.
        /// </summary>
        private static DVAsyncResult BeginDynamic(HttpContext context, AsyncCallback cb, DVUser dvUser, NameValueCollection queryString, object extraData, string menuPath, DVMenuExeItem dvMenuExeItem) {
            Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::BeginDynamic()");
            string format = DVQS.GetFormat(queryString);
            string options = DVQS.GetOptions(queryString);
            string sheet = DVQS.GetSheetName(queryString);
            string cell = DVQS.GetCell(queryString);
            string cultureInfo = DVQS.GetLanguage(queryString);
            DVAsyncProcessParam param = new DVAsyncProcessParam {
                VEMSubscriberID = Global.GetVEMSubscriberID(context.Session.SessionID),
                LeoCnxID = DWState.LeoCnxID,
                ProcessID = queryString.ToString(),
                User = dvUser,
                Pwd = DVSecurity.BuildDVPassword(dvUser.AuthMode, DWCookie.PWD),
                MenuPath = menuPath,
                DestPath = Global.TempFolder,
                OutputFormat = DVOutputFormatInfo.Parse(format, options, dvMenuExeItem, DWCookie.GetOWCCubeEnabled(context)),
                Sheet = (string.IsNullOrEmpty(sheet) ? Resources.Resources.DefaultSheetName : sheet),
                Cell = (string.IsNullOrEmpty(cell) ? "A1" : cell),
                CultureInfo = (cultureInfo ?? DWCookie.LanguageFormats),
                D7CookieID = DWCookie.GetD7CookieID(context),
                ExtraData = extraData,
                bQueryMode = false
            };
            // A web query request that already carries its web query parameter returns a ready
            // result directly, without starting a process or adding a cache entry.
            if (DVOutputFormatInfo.WebQuery == param.OutputFormat.FormatLabel && DVQS.ContainsWebQueryParam(queryString)) {
                return DVAsyncResult.Create(context, cb, param.OutputFormat, dvMenuExeItem.BuildOutFilename(), extraData);
            }
            DVAsyncProcessResult dvAP = DVAsyncProcess.BeginExecute(context, cb, dvMenuExeItem, param);
            // Registration happens after BeginExecute, so BeginOrWait, Cancel and Status only see
            // processes that have actually started.
            Global.AsyncProcessCache.Add(dvUser, queryString, dvAP);
            return dvAP;
        }

        /// <summary>
        /// Replaces each character from the set \ / : * ? " &lt; &gt; | with an underscore. Every
        /// other character is kept. For example, "Sales/Q1:Total" becomes "Sales_Q1_Total", and an
        /// empty string stays empty. A null filename makes Regex.Replace throw
        /// ArgumentNullException.
        /// </summary>
        public static string BuildOutFilename(string filename) {
                System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex("[\\\\/:\\*\\?\"<>\\|]");
                filename = regEx.Replace(filename, "_");
            return filename;
        }

        /// <summary>
        /// Send-mode variant that Begin uses for the "google data table" format. It skips the menu
        /// lookup and passes the raw query string in a send-mode parameter object instead of a menu
        /// path. The output format is parsed from the format and options alone.
        /// </summary>
        private static DVAsyncResult BeginDynamic(HttpContext context, AsyncCallback cb, DVUser dvUser, NameValueCollection queryString, object extraData) {
            Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::BeginDynamic() for query.ashx");
            string menuAlias =DVQS.GetMenuAlias(queryString);
            string menuItemId = DVQS.GetMenuItemId(queryString);
            string itemName = DVQS.GetItemName(queryString);
            string format =DVQS.GetFormat(queryString);
            string options =DVQS.GetOptions(queryString);
            string sheet =DVQS.GetSheetName(queryString);
            string cell =DVQS.GetCell(queryString);
            string cultureInfo =DVQS.GetLanguage(queryString);

            bool bOWCCubeEnabled = DWCookie.GetOWCCubeEnabled(context);

            string sOutFilename;
            // When there is no item name, the output name is alias and item id joined by an
            // underscore: alias "Fin" and id "12" give "Fin_12", and two missing values give "_".
            if (itemName == null)
            {
                sOutFilename = string.Format("{0}_{1}", menuAlias, menuItemId);
            }
            else
            {
                sOutFilename = string.Format("{0}", itemName);
            }
            // The name is stripped of path-invalid characters before it is used as a file name
            // under Global.TempFolder.
            sOutFilename = BuildOutFilename(sOutFilename);
            DVAsyncProcessParamSendMode param = new DVAsyncProcessParamSendMode {
                VEMSubscriberID = Global.GetVEMSubscriberID(context.Session.SessionID),
                LeoCnxID = DWState.LeoCnxID,
                ProcessID = queryString.ToString(),
                User = dvUser,
                Pwd = DVSecurity.BuildDVPassword(dvUser.AuthMode, DWCookie.PWD),
                QueryString = queryString,
                DestPath = Global.TempFolder,
                OutFilename = sOutFilename,
                OutputFormat = DVOutputFormatInfo.Parse(format, options),
                Sheet = (string.IsNullOrEmpty(sheet) ? Resources.Resources.DefaultSheetName : sheet),
                Cell = (string.IsNullOrEmpty(cell) ? "A1" : cell),
                CultureInfo = (cultureInfo ?? DWCookie.LanguageFormats),
                D7CookieID = DWCookie.GetD7CookieID(context),
                ExtraData = extraData
            };
            // Same short-circuit as in the menu-item overload: a web query that already holds its
            // parameter returns at once and is not cached.
            if (DVOutputFormatInfo.WebQuery == param.OutputFormat.FormatLabel&& DVQS.ContainsWebQueryParam(queryString)) {
                return DVAsyncResult.Create(context, cb, param.OutputFormat, sOutFilename, extraData);
            }
            DVAsyncProcessResult dvAP = DVAsyncProcess.BeginExecute(context, cb, param);
            Global.AsyncProcessCache.Add(dvUser, queryString, dvAP);
            return dvAP;
        }

        /// <summary>
        /// Requests a user access license of the given type for this user, client host address,
        /// session and connection. Begin treats a null or empty return as granted and any other
        /// text as the error message.
        /// </summary>
        private static string CheckSecureUserAccessLicenseWP(HttpContext context, DVLicense.ual_lictype LicType, string User) {
            return DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout, LicType,User,ZalviRo.ZalviroUri.GetUserHostAddress(context.Request) , context.Session.SessionID, DWState.LeoCnxID);
        }

        /// <summary>
        /// Environment variables in the path, such as %TEMP%, are expanded first. A path ending in
        /// ".lnk" is replaced once by its shortcut target; the match is case-sensitive, so ".LNK"
        /// is not resolved. The output format comes from the extension of the final path.
        /// </summary>
        private static DVAsyncResult OpenFile(HttpContext context, AsyncCallback cb, object extraData, string filePath) {
            string sPath = Environment.ExpandEnvironmentVariables(filePath);
            string sExtension = Path.GetExtension(sPath);
            if (sExtension == ".lnk") {
                sPath = DVMiscTools.GetLinkTargetPath(sPath);
                sExtension = Path.GetExtension(sPath);
            }
            return DVAsyncResult.Create(context, cb, DVOutputFormatInfo.FromExtension(sExtension), sPath, extraData);
        }

        /// <summary>
        /// A rooted file name is used as is; a relative one is placed under Global.PubFolder. The
        /// Print format makes GetIDWData choose the CNDR renderer for ".cndr" files and the HTML
        /// renderer for all others.
        /// </summary>
        private static DVAsyncResult OpenStatic(HttpContext context, AsyncCallback cb, object extraData, DVMenuStaticItem dvMenuStaticItem) {
            string path;
            if (Path.IsPathRooted(dvMenuStaticItem.FileName))
                path = dvMenuStaticItem.FileName;
            else
                path = Path.Combine(Global.PubFolder, dvMenuStaticItem.FileName);
            return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo { Format = DVOutputFormat.Print }, path, extraData);
        }
        /// <summary>
        /// Same path rule as the static item overload, but PrintCube makes GetIDWData choose the
        /// CNDC renderer for ".cndc" or ".cndp" files and the XML renderer otherwise.
        /// </summary>
        private static DVAsyncResult OpenStatic(HttpContext context, AsyncCallback cb, object extraData, DVMenuStaticCubeItem dvMenuStaticItem) {
            string path;
            if (Path.IsPathRooted(dvMenuStaticItem.FileName))
                path = dvMenuStaticItem.FileName;
            else
                path = Path.Combine(Global.PubFolder, dvMenuStaticItem.FileName);
            return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo { Format = DVOutputFormat.PrintCube }, path, extraData);
        }
        
        /// <summary>
        /// Requests a license before launching. Any result other than the empty string returns an
        /// error result with a default output format.
        /// </summary>
        private static DVAsyncResult OpenWebVision(HttpContext context, AsyncCallback cb, object extraData, string menuAlias, DVUser dvUser, DVMenuDSVItem dvMenuDSVItem) {
            string err = DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout, DVLicense.ual_lictype.UAL_LIC_REQUEST, dvUser.User,
                ZalviRo.ZalviroUri.GetUserHostAddress(context.Request), context.Session.SessionID, DWState.LeoCnxID);
            if (err != string.Empty) {
                return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo { }, new Exception(err), extraData);
            }
            // The launcher URL combines the request's scheme, user, password, host and port with
            // the application-absolute path of the tools executable.
            string url =  ZalviRo.ZalviroUri.GetSchemeUserPasswordHostAndPort(context.Request) + VirtualPathUtility.ToAbsolute("~/tools/webvision.exe");
            string cookieId = string.Empty;
            string d7CookieID = DWCookie.GetD7CookieID(context);
            // GetVVVTempFile writes a temporary file and fills cookieId with its path. It can also
            // update d7CookieID, which travels in the result so that End can store it in the
            // response cookie.
            err = dvMenuDSVItem.GetVVVTempFile(
                ZalviRo.ZalviroUri.GetUserHostAddress(context.Request),
                Global.TempFolder,
                url, menuAlias,
                dvUser.User, DWCookie.PWD,
                Global.DWAuthMode,
                Global.GetVEMSubscriberID(context.Session.SessionID),
                ref cookieId, ref d7CookieID);
            if (err != string.Empty)
            {
                return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo { }, new Exception(err), extraData);
            }
            // The path extension returned in cookieId picks the output format, and therefore the
            // renderer used later.
            string sExtension = Path.GetExtension(cookieId);
            return DVAsyncResult.Create(context, cb, DVOutputFormatInfo.FromExtension(sExtension), cookieId, d7CookieID, extraData);
        }

        /// <summary>
        /// Same license and error pattern as OpenWebVision. The item's Run receives the URL scheme,
        /// host and port as separate values, together with the user's groups and an empty string.
        /// </summary>
        private static DVAsyncResult OpenEBIS(HttpContext context, AsyncCallback cb, object extraData, string menuAlias, DVUser dvUser, DVMenuEBISItem dvMenuEBISItem) {
            string err = DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout, DVLicense.ual_lictype.UAL_LIC_REQUEST, dvUser.User,
                ZalviRo.ZalviroUri.GetUserHostAddress(context.Request), context.Session.SessionID, DWState.LeoCnxID);
            if (err != string.Empty) {
                return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo { }, new Exception(err), extraData);
            }
            string cookieId = string.Empty;
            string d7CookieID = DWCookie.GetD7CookieID(context);
            Uri url = ZalviRo.ZalviroUri.GetUriToUseToBuildSchemeUserPasswordHostAndPort(context.Request);
            err = dvMenuEBISItem.Run(
                Global.TempFolder,
                url.Scheme, url.Host, url.Port.ToString(), 
                menuAlias,
                dvUser.User, DWCookie.PWD, Global.DWAuthMode,
                dvUser.Groups, string.Empty,
                Global.GetVEMSubscriberID(context.Session.SessionID),
                ref cookieId, ref d7CookieID);
            if (err != string.Empty) {
                return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo { }, new Exception(err), extraData);
            }
            string sExtension = Path.GetExtension(cookieId);
            return DVAsyncResult.Create(context, cb, DVOutputFormatInfo.FromExtension(sExtension), cookieId, d7CookieID, extraData);
        }

        /// <summary>
        /// Builds an error result whose format controls how the error is rendered. With no format
        /// in the query, the format comes from the extension of the relative path, or HTML if there
        /// is no path. With a format given, the Error format keeps that label, so GetIDWData can
        /// choose a label-specific renderer. If reading the query throws, a default format is used,
        /// so Fail itself does not throw from format detection.
        /// </summary>
        public static DVAsyncResult Fail(HttpContext context, AsyncCallback cb, NameValueCollection queryString, Exception ex, object extraData) {
            DVOutputFormatInfo outputFormat = null;
            try {
                string dvFormat = DVQS.GetFormat(queryString);
                if (string.IsNullOrEmpty(dvFormat)) {
                    string path = DVQS.GetRelativePath(queryString);
                    if (!string.IsNullOrEmpty(path))
                        outputFormat = DVOutputFormatInfo.FromExtension(Path.GetExtension(path));
                    else
                        outputFormat = new DVOutputFormatInfo { Format = DVOutputFormat.HTML, FormatLabel = dvFormat };
                }
                else
                outputFormat = new DVOutputFormatInfo { Format = DVOutputFormat.Error, FormatLabel = dvFormat };
            }
            catch {
                outputFormat = new DVOutputFormatInfo();
            }
            return DVAsyncResult.Create(context, cb, outputFormat, ex, extraData);
        }

        /// <summary>
        /// Entry point for a new request. It checks the web player license, resolves the menu item
        /// named by the query string and dispatches on the item's node type. Any exception, and any
        /// case that does not return, ends in Fail. Only the dynamic branches add entries to the
        /// process cache.
        /// </summary>
        public static DVAsyncResult Begin(HttpContext context, AsyncCallback cb, DVUser dvUser, NameValueCollection queryString, DWAsyncProcessMode mode, object extraData) {
            Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::Begin()");
            try {
                string err = CheckSecureUserAccessLicenseWP(context, DVLicense.ual_lictype.UAL_LIC_WEBPLAYER, dvUser.User);
                if (!string.IsNullOrEmpty(err)) {
                    return Fail(context, cb, queryString, new Exception(err), extraData);
                }
                // The format is compared case-insensitively through ToLower, so "Google Data
                // Table" also takes this branch. The null check comes first because ToLower on a
                // null format would throw.
                if (mode == DWAsyncProcessMode.Send && DVQS.GetFormat(queryString) !=null && DVQS.GetFormat(queryString).ToLower() == "google data table")
                    return BeginDynamic(context, cb, dvUser, queryString, extraData);
                DVMenu dvMenu=null;
                DVMenuSharedFolderItem dvSharedFolder = null;
                DVMenuItem dvFolder = null;
                DVFileItem dvParentFolder = null;
                DVFileItem dvFile = null;
                DVMenuItem dvMenuItem = null;
                    Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     DWDisplay.GetMenuItemFromQS()...");
                    // Fills the menu, shared folder, folder, parent folder, file and menu item
                    // references that apply. The references that do not apply stay null, which the
                    // switch below checks.
                    DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, queryString, false, mode, ref dvMenu, ref dvSharedFolder, ref dvFolder, ref dvParentFolder, ref dvFile, ref dvMenuItem);
                    Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     DWDisplay.GetMenuItemFromQS() finished");
                    DWMenuItems.NodeType nodeType;
                    // The node type comes from the menu item when one was found; otherwise it
                    // comes from the shared-folder file.
                    if (dvMenuItem != null)
                        nodeType = DWMenuItems.GetNodeType(dvMenuItem);
                    else
                        nodeType = DWMenuItems.GetNodeType(dvFile);
                    switch (nodeType) {
                        case DWMenuItems.NodeType.Query:
                        case DWMenuItems.NodeType.Report:
                        case DWMenuItems.NodeType.Pivot:
                        case DWMenuItems.NodeType.Cube:
                        case DWMenuItems.NodeType.ReportBook:
                        case DWMenuItems.NodeType.CubeOlap:
                            DVMenuExeItem dvMenuExeItem = dvMenuItem as DVMenuExeItem;
                            // Both a resolved menu and an executable item are required. If either
                            // is missing, control breaks out of the switch and reaches the
                            // ArgumentException failure.
                            if ((dvMenu != null) && (dvMenuExeItem != null))
                                return BeginDynamic(context, cb, dvUser, queryString, extraData, dvMenuExeItem.Menu.Path, dvMenuExeItem);
                            break;
                        case DWMenuItems.NodeType.File:
                            // A file node opens only when both the shared folder and the file were
                            // resolved, because the folder builds the file's full path.
                            if ((dvSharedFolder != null) && (dvFile != null)) {
                                string filePath = dvSharedFolder.GetFilePath(dvFile);
                                return OpenFile(context, cb, extraData, filePath);                                
                            }
                            break;
                        case DWMenuItems.NodeType.LinkFile:
                            DVMenuLinkFileItem dvMenuLinkFileItem = dvMenuItem as DVMenuLinkFileItem;
                            if (dvMenuLinkFileItem != null)
                            {
                                return OpenFile(context, cb, extraData, dvMenuLinkFileItem.FilePath);
                            }
                            break;
                        case DWMenuItems.NodeType.DSV:
                            DVMenuDSVItem dvMenuDSVItem = dvMenuItem as DVMenuDSVItem;
                            if (dvMenuDSVItem != null)
                            {
                                // The menu alias is passed so the launcher can identify the menu.
                                // If the menu was not resolved, the resulting exception is caught
                                // below and passed to Fail.
                                return OpenWebVision(context, cb, extraData, dvMenu.Alias, dvUser, dvMenuDSVItem);
                            }
                            break;
                        case DWMenuItems.NodeType.EBIS:
                            DVMenuEBISItem dvMenuEBISItem = dvMenuItem as DVMenuEBISItem;
                            if (dvMenuEBISItem != null)
                            {
                                return OpenEBIS(context, cb, extraData, dvMenu.Alias, dvUser, dvMenuEBISItem);
                            }
                            break;
                        case DWMenuItems.NodeType.StaticQuery:
                        case DWMenuItems.NodeType.StaticReport:
                            DVMenuStaticItem dvMenuStaticItem = dvMenuItem as DVMenuStaticItem;
                            if (dvMenuStaticItem != null)
                            {
                                return OpenStatic(context, cb, extraData, dvMenuStaticItem);
                            }
                            break;
                        case DWMenuItems.NodeType.StaticCube:
                            DVMenuStaticCubeItem dvMenuStaticCubeItem = dvMenuItem as DVMenuStaticCubeItem;
                            if (dvMenuStaticCubeItem != null)
                            {
                                return OpenStatic(context, cb, extraData, dvMenuStaticCubeItem);
                            }
                            break;
                    }

                Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     OUT DWAsyncProcess::Begin()");
                // Reached when the node type matches no case or the item's runtime type does not
                // match its node type.
                return Fail(context, cb, queryString, new ArgumentException(), extraData);
            }
            catch (Exception ex) {
                return Fail(context, cb, queryString, ex, extraData);
            }
        }

        /// <summary>
        /// Finds an existing cached process for this user and query string and waits on it instead
        /// of starting a second execution, so duplicate requests share one result. Without a cache
        /// entry it falls back to Begin. File, static and launcher opens are never cached, so they
        /// always go through Begin again.
        /// </summary>
        public static DVAsyncResult BeginOrWait(HttpContext context, AsyncCallback cb, DVUser dvUser, NameValueCollection queryString, DWAsyncProcessMode mode, object extraData) {
            Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::BeginOrWait()");
            DVAsyncProcessResult result = Global.AsyncProcessCache.Get(dvUser, queryString);
             DVAsyncResult OldResult;
             if (result != null)
             {
                    // The waiting result is bound to this request's context and callback while
                    // still using the cached process.
                    OldResult = DVAsyncProcess.BeginWaitOnProcess(context, cb, result, extraData);
             }
            else
            {
                    OldResult = Begin(context, cb, dvUser, queryString, mode, extraData);
            }
             Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     OUT DWAsyncProcess::BeginOrWait()");
             return OldResult;

        }

        /// <summary>
        /// Cancels the cached process for this user and query string. CancelExecute receives null
        /// when no entry exists. The entry stays in the cache until Reset removes it.
        /// </summary>
        public static void Cancel(DVUser dvUser, NameValueCollection queryString) {
            DVAsyncProcess.CancelExecute(Global.AsyncProcessCache.Get(dvUser, queryString));
        }

        /// <summary>
        /// Removing the entry makes the next BeginOrWait start a fresh execution instead of waiting
        /// on the old one.
        /// </summary>
        public static void Reset(DVUser dvUser, NameValueCollection queryString) {
            Global.AsyncProcessCache.Remove(dvUser, queryString);
        }

        /// <summary>
        /// Returns NotStarted when nothing is cached for this user and query string; otherwise it
        /// returns the cached process status.
        /// </summary>
        public static DVAsyncStatus Status(DVUser dvUser, NameValueCollection queryString) {
            DVAsyncProcessResult dvAP = Global.AsyncProcessCache.Get(dvUser, queryString);
            if (dvAP == null)
                return DVAsyncStatus.NotStarted;
            return dvAP.Status;
        }

        /// <summary>
        /// Returns null both when nothing is cached and when the cached process holds no error.
        /// </summary>
        public static Exception Error(DVUser dvUser, NameValueCollection queryString) {
            DVAsyncProcessResult dvAP = Global.AsyncProcessCache.Get(dvUser, queryString);
            if (dvAP == null)
                return null;
            return dvAP.Error;
        }

        /// <summary>
        /// These signatures match the IDWData success, error and invalid methods that Display, Send
        /// and Download bind to End.
        /// </summary>
        private delegate void ProcessSuccess(HttpContext context, string outputPath);
        private delegate void ProcessError(HttpContext context, Exception ex);
        private delegate void ProcessInvalid(HttpContext context, string outputPath);

        /// <summary>
        /// Chooses a renderer from the output format first, then from the file extension or the
        /// format label. Extensions are lowercased, so "report.CNDR" matches ".cndr". In the
        /// default branch, report and dashboard extensions require Global.IsLicenceReporting;
        /// otherwise an exception with the not-allowed resource message propagates to the caller of
        /// Display, Send or Download. Any unmatched case falls back to the generic renderer.
        /// </summary>
        private static IDWData GetIDWData(DVAsyncResult result) {
            DVOutputFormatInfo dvFormat = result.OutputFormat;
            string filename = result.OutputPath;
            switch (dvFormat.Format) {
                case DVOutputFormat.Download:
                    // Only the exact browser name "IE" gets the iframe download renderer; every
                    // other browser gets the generic one.
                    if (result.Context.Request.Browser.Browser == "IE")
                       return new DWDataIFrame();
                    else
                        return new DWDataGeneric();
                case DVOutputFormat.Print:
                    if (!string.IsNullOrEmpty(filename)) {
                        switch (Path.GetExtension(filename).ToLower()) {
                            case ".cndr":
                                return new DWDataCNDR();
                        }
                    }
                    return new DWDataHTML();
                case DVOutputFormat.PrintCube:
                    if (!string.IsNullOrEmpty(filename)) {
                        switch (Path.GetExtension(filename).ToLower()) {
                            case ".cndc":
                            case ".cndp":
                                return new DWDataCNDC();
                            default:
                                break;
                        }
                    }
                    return new DWDataXML();
                case DVOutputFormat.Error:
                    // For the Error format, the label set by Fail or the parser picks the
                    // renderer. Preview and REST both map to the preview renderer.
                    if (dvFormat.FormatLabel == DVOutputFormatInfo.Preview)
                        return new DWDataPreview();
                    if (dvFormat.FormatLabel == DVOutputFormatInfo.GoogleDataTable) {
                        // The request object is taken from the result's AsyncState. If AsyncState
                        // is not a DataSourceRequest, the renderer receives null.
                        return new DWDataGCD(result.AsyncState as ZalviRo.Web.Google.Visualization.DataSource.DataSourceRequest);
                    }
                    if (dvFormat.FormatLabel == DVOutputFormatInfo.PivotDataTable) {
                        return new DWDataPTD();
                    }
                    if (dvFormat.FormatLabel == DVOutputFormatInfo.REST) {
                        return new DWDataPreview();
                    }
                    if (dvFormat.FormatLabel == DVOutputFormatInfo.WebQuery) {
                        return new DWDataWQ();
                    }
                    return new DWDataGeneric();
                default:
                    if (!string.IsNullOrEmpty(filename)) {
                        switch (Path.GetExtension(filename).ToLower()) {
                            case ".xgc":
                            {
                                if( true != Global.IsLicenceReporting)
                                    throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                return new DWDataXGC();
                            }
                            case ".xpt":
                                {
                                    if (true != Global.IsLicenceReporting)
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    return new DWDataXPT();
                                }
                            case ".cndr":
                                { 
                                    if( true != Global.IsLicenceReporting)
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    return new DWDataCNDR();
                                 }
                            case ".cndp":
                            case ".cndc":
                                {
                                    if (true != Global.IsLicenceReporting)
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    return new DWDataCNDC();
                                }
                            // Plain XML and HTML files need no reporting license and share the XML
                            // renderer.
                            case ".xml":
                            case ".htm":
                            case ".html":
                                return new DWDataXML();
                            default:
                                break;
                        }
                    }
                    return new DWDataGeneric();
            }
        }

        /// <summary>
        /// Maps the completed result onto one callback and does nothing when the result has no HTTP
        /// context. Cancelled and Error results call the error callback and keep their cache entry.
        /// Ended and any other status count as success only when the output path is non-empty and
        /// the file exists. Every error and invalid response sets Expires to -1, so the response is
        /// already expired on arrival.
        /// </summary>
        private static void End(DVAsyncResult result, ProcessSuccess onSucess, ProcessError onError, ProcessInvalid onInvalid) {
            HttpContext context = result.Context;
            DVAsyncStatus status = result.Status;
            if (context != null) {
                switch (status) {
                    case DVAsyncStatus.Cancelled:
                        if (onError != null) {
                            context.Response.Expires = -1;
                            onError(context, new Exception(Resources.Resources.Status_Cancelled));
                        }
                        break;
                    case DVAsyncStatus.Error:
                        if (onError != null) {
                            context.Response.Expires = -1;
                            onError(context, result.Error);
                        }
                        break;
                    case DVAsyncStatus.Ended:
                    default:
                        string filename = result.OutputPath;
                        if ((!string.IsNullOrEmpty(filename)) && (File.Exists(filename))) {
                                // A cookie ID produced by the launcher branches is written to the
                                // response before the success output.
                                if (result.CookieID != null)
                                    DWCookie.SetD7CookieID(context, result.CookieID);
                                if (onSucess != null) {
                                    // A positive cache timeout from the query string keeps the
                                    // response cacheable for that many minutes; for example, 10
                                    // sets expiry ten minutes after now. Zero or a negative value
                                    // marks it already expired.
                                    int cacheTimeout = DVQS.GetCacheTimeout(context.Request.QueryString);
                                    if (cacheTimeout > 0)
                                        context.Response.Cache.SetExpires(DateTime.Now.AddMinutes(cacheTimeout));
                                    else
                                        context.Response.Expires = -1;
                                    onSucess(context, filename);
                                }
                                break;
                        }
                        else {
                            //delete the event in the cache
                            if (result is DVAsyncProcessResult)
                            {
                                // A missing output file drops the cached process, so a later
                                // BeginOrWait starts a new execution instead of waiting again on a
                                // result that has no file.
                                Global.AsyncProcessCache.Remove(result as DVAsyncProcessResult);
                            }

                            if (onInvalid != null) {
                                context.Response.Expires = -1;
                                onInvalid(context, filename);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Completion callback for on-screen display. A result that is not a DVAsyncResult is
        /// ignored without any response.
        /// </summary>
        public static void Display(IAsyncResult result) {
            DVAsyncResult asyncResult = result as DVAsyncResult;
            if (asyncResult != null) {
                IDWData displayMode = GetIDWData(asyncResult);
                End(asyncResult, new ProcessSuccess(displayMode.SuccessDisplay), new ProcessError(displayMode.ErrorDisplay), new ProcessInvalid(displayMode.InvalidDisplay));
            }
        }

        /// <summary>
        /// Completion callback for send mode. It uses the same renderer choice as Display but binds
        /// the renderer's send methods.
        /// </summary>
        public static void Send(IAsyncResult result) {
            DVAsyncResult asyncResult = result as DVAsyncResult;
            if (asyncResult != null) {
                IDWData displayMode = GetIDWData(asyncResult);
                End(asyncResult, new ProcessSuccess(displayMode.SuccessSend), new ProcessError(displayMode.ErrorSend), new ProcessInvalid(displayMode.InvalidSend));
            }
        }

        /// <summary>
        /// Completion callback for download. It binds the renderer's download methods to End.
        /// </summary>
        public static void Download(IAsyncResult result) {
            DVAsyncResult asyncResult = result as DVAsyncResult;
            if (asyncResult != null) {
                IDWData displayMode = GetIDWData(asyncResult);
                End(asyncResult, new ProcessSuccess(displayMode.SuccessDownload), new ProcessError(displayMode.ErrorDownload), new ProcessInvalid(displayMode.InvalidDownload));
            }
        }
    }
}
