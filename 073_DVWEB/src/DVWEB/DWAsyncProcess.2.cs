/*
 * Starts asynchronous report work for a portal request named by a query string, then renders the
 * finished result. Begin checks the web-portal access license, resolves the menu item from the
 * query string and dispatches on its node type. Executable items go to BeginDynamic, which calls
 * DVAsyncProcess.BeginExecute and stores the running result in Global.AsyncProcessCache under the
 * user plus query string. Files, links, static, DSV and EBIS items instead yield a DVAsyncResult
 * built directly around a path or an error. BeginOrWait, Cancel, Reset, Status and Error all read
 * that same cache key. Display, Send and Download are completion callbacks: each picks an IDWData
 * renderer through GetIDWData, and End routes to its success, error or invalid handler by status.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.IO;
using System.Diagnostics;
using ZalviRo.Secure.UserManagement;
using System.Web.Security;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Security.Principal;
using System.Security.AccessControl;
using ZalviRo.RENRINO.Project;

using DVBLL;

namespace DVWEB
{
    /// <summary>
    /// Stateless entry points; the only shared state is Global.AsyncProcessCache, keyed by DVUser
    /// and the request's NameValueCollection.
    /// </summary>
    public static class DWAsyncProcess
    {
        /// <summary>
        /// Handler shapes End accepts; Display, Send and Download pass matching IDWData methods so
        /// one routing routine serves all three output modes.
        /// </summary>
        delegate void ProcessSuccess(HttpContext context, string outputPath);
        delegate void ProcessError(HttpContext context, Exception ex);
        delegate void ProcessInvalid(HttpContext context, string outputPath);

        /// <summary>
        /// Starts execution of an executable menu item (query, report, pivot, cube, report book or
        /// OLAP cube). The parameter object is filled from the query string, cookies and session,
        /// so the session must be available on the context. A WebQuery format with web-query
        /// parameters present returns a result without executing anything; every other case runs
        /// BeginExecute and caches the running result so later polls with the same query string
        /// find it.
        /// </summary>
        private static DVAsyncResult BeginDynamic(HttpContext context,
                                                  AsyncCallback cb,
                                                  DVUser dvUser,
                                                  NameValueCollection queryString,
                                                  object extraData,
                                                  string menuPath,
                                                  DVMenuExeItem dvMenuExeItem)
        {

            // Timestamp uses seven fractional-second digits so the entry and exit traces of one
            // request can be ordered and timed against each other.
            System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::BeginDynamic()");

            string format = DVQS.GetFormat(queryString);
            string options = DVQS.GetOptions(queryString);
            string sheetName = DVQS.GetSheetName(queryString);
            string cell = DVQS.GetCell(queryString);
            string culture = DVQS.GetLanguage(queryString);

            bool cubeOLAPEnabled = DWCookie.GetOWCCubeEnabled(context);

            // ProcessID is the whole query string text, so two requests with identical parameters
            // share one identity. Defaults apply when the query string is silent: an empty sheet
            // name becomes the resource default sheet, an empty cell becomes "A1", and a missing
            // language falls back to the cookie's language formats. The password is rebuilt from
            // the user's auth mode and the password cookie.
            DVAsyncProcessParam p = new DVAsyncProcessParam()
            {
                VEMSubscriberID = Global.GetVEMSubscriberID(context.Session.SessionID),
                LeoCnxID = DWState.LeoCnxID,
                ProcessID = queryString.ToString(),
                User = dvUser,
                Pwd = DVSecurity.BuildDVPassword(dvUser.AuthMode, DWCookie.PWD),
                MenuPath = menuPath,
                DestPath = Global.TempFolder,
                OutputFormat = DVOutputFormatInfo.Parse(format, options, dvMenuExeItem, cubeOLAPEnabled),
                Sheet = string.IsNullOrEmpty(sheetName) ? Resources.Resources.DefaultSheetName : sheetName,
                Cell = string.IsNullOrEmpty(cell) ? "A1" : cell,
                CultureInfo = culture ?? DWCookie.LanguageFormats,
                D7CookieID = DWCookie.GetD7CookieID(context),
                ExtraData = extraData,
                bQueryMode = false
            };

            // Workaround for WebQuery, etc...
            if (DVOutputFormatInfo.WebQuery == p.OutputFormat.FormatLabel)
            {
                // Short-circuit path: nothing is executed and nothing is cached, so Status later
                // reports None for this query string; the result only carries the format and the
                // file name built by the menu item.
                if (DVQS.ContainsWebQueryParam(queryString))
                {
                    return DVAsyncResult.Create(context,
                                                cb,
                                                p.OutputFormat,
                                                dvMenuExeItem.BuildOutFilename(),
                                                extraData);
                }
            }

            // This overload passes the menu item itself, unlike the send-mode overload below,
            // which gives BeginExecute the raw query string instead.
            DVAsyncProcessResult res = DVAsyncProcess.BeginExecute(context,
                                                                   cb,
                                                                   dvMenuExeItem,
                                                                   p);

            // Added after BeginExecute returns, under the same user and query-string key that Get
            // and Remove use elsewhere in this class.
            Global.AsyncProcessCache.Add(dvUser, queryString, res);

            return res;
        }

        /// <summary>
        /// Replaces each character Windows forbids in file names (backslash, slash, colon,
        /// asterisk, question mark, double quote, angle brackets and pipe) with an underscore, one
        /// for one. Example: "Sales/Q1: Report?" becomes "Sales_Q1_ Report_". Regex.Replace throws
        /// ArgumentNullException for a null input.
        /// </summary>
        public static string BuildOutFilename(string filename)
        {
            Regex regex = new Regex(@"[\\/:\*\?""<>\|]");
            filename = regex.Replace(filename, @"_");
            return filename;
        }
        /// <summary>
        /// Send-mode overload reached from Begin when the format is the Google data table; it skips
        /// menu-item lookup entirely and passes the query string itself inside
        /// DVAsyncProcessParamSendMode for the executor to interpret. The output file name comes
        /// from the query string rather than from a menu item.
        /// </summary>
        private static DVAsyncResult BeginDynamic(HttpContext context,
                                                  AsyncCallback cb,
                                                  DVUser dvUser,
                                                  NameValueCollection queryString,
                                                  object extraData)
        {

            System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::BeginDynamic() for query.ashx");

            string menuAlias = DVQS.GetMenuAlias(queryString);
            string menuItemID = DVQS.GetMenuItemId(queryString);
            string itemName = DVQS.GetItemName(queryString);
            string format = DVQS.GetFormat(queryString);
            string options = DVQS.GetOptions(queryString);
            string sheetName = DVQS.GetSheetName(queryString);
            string cell = DVQS.GetCell(queryString);
            string culture = DVQS.GetLanguage(queryString);

            DWCookie.GetOWCCubeEnabled(context);

            string outFilename;
            // Without an item name the file name joins menu alias and item id: alias "FIN" and id
            // "42" give "FIN_42". An item name, when present, is used alone.
            if (itemName == null)
            {
                outFilename = string.Format("{0}_{1}", menuAlias, menuItemID);
            }
            else
            {
                outFilename = string.Format("{0}", itemName);
            }
            // Sanitised before use because alias, id and item name come straight from the request
            // and may contain path separators or other characters illegal in file names.
            outFilename = BuildOutFilename(outFilename);

            // OutputFormat is parsed from format and options only; no menu item or cube flag takes
            // part, unlike the menu-item overload.
            DVAsyncProcessParamSendMode p = new DVAsyncProcessParamSendMode()
            {
                VEMSubscriberID = Global.GetVEMSubscriberID(context.Session.SessionID),
                LeoCnxID = DWState.LeoCnxID,
                ProcessID = queryString.ToString(),
                User = dvUser,
                Pwd = DVSecurity.BuildDVPassword(dvUser.AuthMode, DWCookie.PWD),
                QueryString = queryString,
                DestPath = Global.TempFolder,
                OutFilename = outFilename,
                OutputFormat = DVOutputFormatInfo.Parse(format, options),
                Sheet = string.IsNullOrEmpty(sheetName) ? Resources.Resources.DefaultSheetName : sheetName,
                Cell = string.IsNullOrEmpty(cell) ? "A1" : cell,
                CultureInfo = culture ?? DWCookie.LanguageFormats,
                D7CookieID = DWCookie.GetD7CookieID(context),
                ExtraData = extraData
            };

            // Workaround for WebQuery, etc...
            if (DVOutputFormatInfo.WebQuery == p.OutputFormat.FormatLabel)
            {
                // Same WebQuery short-circuit as the menu-item overload, returning the sanitised
                // file name without execution or caching.
                if (DVQS.ContainsWebQueryParam(queryString))
                {
                    return DVAsyncResult.Create(context,
                                                cb,
                                                p.OutputFormat,
                                                outFilename,
                                                extraData);
                }
            }

            DVAsyncProcessResult res = DVAsyncProcess.BeginExecute(context,
                                                                   cb,
                                                                   p);

            // Cached under the same key scheme, so BeginOrWait, Cancel and Status work identically
            // for send-mode requests.
            Global.AsyncProcessCache.Add(dvUser, queryString, res);

            return res;
        }

        /// <summary>
        /// Registers or checks a user-access license of the given type, tied to the client host
        /// address, the session id and the connection id, with Global.UALTimeout. Callers treat a
        /// non-empty returned string as a refusal message and an empty or null one as success.
        /// </summary>
        private static string CheckSecureUserAccessLicenseWP(HttpContext context,
                                                             DVBLL.DVLicense.ual_lictype LicType,
                                                             string User)
        {
            return DVBLL.DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout,
                                                          LicType,
                                                          User,
                                                          ZalviRo.ZalviroUri.GetUserHostAddress(context.Request),
                                                          context.Session.SessionID,
                                                          DWState.LeoCnxID);
        }

        /// <summary>
        /// Serves an existing file rather than running a process. Environment variables in the path
        /// are expanded first, so a stored "%TEMP%\out.xls" resolves on the server. A ".lnk"
        /// shortcut is replaced by its target, and the format is derived from the final extension,
        /// so a link to a ".htm" file is rendered as that type. The comparison is case-sensitive,
        /// so ".LNK" is not followed.
        /// </summary>
        private static DVAsyncResult OpenFile(HttpContext context, AsyncCallback cb, object extraData, string filePath)
        {
            string outputPath = Environment.ExpandEnvironmentVariables(filePath);
            string outputExt = Path.GetExtension(outputPath);

            if (outputExt == ".lnk")
            {
                outputPath = DVBLL.DVMiscTools.GetLinkTargetPath(outputPath);
                outputExt = Path.GetExtension(outputPath);
            }

            // The result is built directly around the path and is never added to the process
            // cache.
            return DVAsyncResult.Create(context,
                                        cb,
                                        DVOutputFormatInfo.FromExtension(outputExt),
                                        outputPath,
                                        extraData);
        }

        /// <summary>
        /// Static query or report: always rendered as HTML. A rooted FileName is used as is; a
        /// relative one is placed under Global.PubFolder, so "reports\a.htm" becomes
        /// PubFolder\reports\a.htm.
        /// </summary>
        private static DVAsyncResult OpenStatic(HttpContext context, AsyncCallback cb, object extraData, DVMenuStaticItem dvMenuStaticItem)
        {
            string filePath;

            if (Path.IsPathRooted(dvMenuStaticItem.FileName))
            {
                filePath = dvMenuStaticItem.FileName;
            }
            else
            {
                filePath = Path.Combine(Global.PubFolder, dvMenuStaticItem.FileName);
            }

            return DVAsyncResult.Create(context,
                                        cb,
                                        new DVOutputFormatInfo { Format = DVOutputFormat.HTML },
                                        filePath,
                                        extraData);
        }

        /// <summary>
        /// Same path resolution as the HTML overload, but the result is marked as Cube format so
        /// the renderer is chosen accordingly.
        /// </summary>
        private static DVAsyncResult OpenStatic(HttpContext context, AsyncCallback cb, object extraData, DVMenuStaticCubeItem dvMenuStaticItem)
        {
            string filePath;

            if (Path.IsPathRooted(dvMenuStaticItem.FileName))
            {
                filePath = dvMenuStaticItem.FileName;
            }
            else
            {
                filePath = Path.Combine(Global.PubFolder, dvMenuStaticItem.FileName);
            }

            return DVAsyncResult.Create
                (context,
                 cb,
                 new DVOutputFormatInfo { Format = DVOutputFormat.Cube },
                 filePath,
                 extraData);
        }

        /// <summary>
        /// Launches a WebVision item. The LIC_WEBVISION license is checked first, and a non-empty
        /// message returns an error result carrying that text. The item then writes a temporary
        /// file given a URL to ~/tools/webvision.exe on the current scheme, host and port; its
        /// outputs arrive through the ref parameters. A non-empty return again means failure.
        /// </summary>
        private static DVAsyncResult OpenWebVision(HttpContext context, AsyncCallback cb, object extraData, string menuAlias, DVUser dvUser, DVMenuDSVItem dvMenuDSVItem)
        {
            string secure = DVBLL.DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout,
                                                                   DVBLL.DVLicense.ual_lictype.LIC_WEBVISION,
                                                                   dvUser.User,
                                                                   ZalviRo.ZalviroUri.GetUserHostAddress(context.Request),
                                                                   context.Session.SessionID,
                                                                   DWState.LeoCnxID);
            if (secure != string.Empty)
                return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo(), new Exception(secure), extraData);

            string schemeUserPasswordHostAndPort = ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(context.Request) + System.Web.VirtualPathUtility.ToAbsolute("~/tools/webvision.exe");
            // Filled by GetVVVTempFile with the path of the generated file; its extension decides
            // the output format below.
            string name2Calculate = string.Empty;
            // Passed by ref so the item can replace the cookie id; the returned value travels in
            // the result and End writes it back to the response cookie.
            string d7CookieID = DWCookie.GetD7CookieID(context);
            secure = dvMenuDSVItem.GetVVVTempFile(ZalviRo.ZalviroUri.GetUserHostAddress(context.Request), Global.TempFolder, schemeUserPasswordHostAndPort, menuAlias, dvUser.User, DWCookie.PWD, Global.DWAuthMode, Global.GetVEMSubscriberID(context.Session.SessionID), ref name2Calculate, ref d7CookieID);
            if (secure != string.Empty)
                return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo(), new Exception(secure), extraData);

            string outputExt = Path.GetExtension(name2Calculate);
            return DVAsyncResult.Create(context, cb, DVBLL.DVOutputFormatInfo.FromExtension(outputExt), name2Calculate, d7CookieID, extraData);
        }

        /// <summary>
        /// Runs an EBIS item. It checks the same LIC_WEBVISION license type as OpenWebVision, then
        /// calls Run with the scheme, host and port split apart, plus the user's groups. Error and
        /// output handling match OpenWebVision: non-empty strings become error results; otherwise
        /// the generated file and cookie id form the result.
        /// </summary>
        private static DVAsyncResult OpenEBIS(HttpContext context, AsyncCallback cb, object extraData, string menuAlias, DVUser dvUser, DVMenuEBISItem dvMenuEBISItem)
        {
            string secure = DVBLL.DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout,
                                                       DVBLL.DVLicense.ual_lictype.LIC_WEBVISION,
                                                       dvUser.User,
                                                       ZalviRo.ZalviroUri.GetUserHostAddress(context.Request),
                                                       context.Session.SessionID,
                                                       DWState.LeoCnxID);
            if (secure != string.Empty) return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo(), new Exception(secure), extraData);

            string name2Calculate = string.Empty;
            string d7CookieID = DWCookie.GetD7CookieID(context);
            // The URI is chosen by a helper rather than read from the request directly; only its
            // scheme, host and port are used.
            Uri uriToUse = ZalviRo.ZalviroUri.GetUriToUseToBuildSchemeUserPaswordHostAndPort(context.Request);
            secure = dvMenuEBISItem.Run(Global.TempFolder,
                uriToUse.Scheme,
                uriToUse.Host,
                uriToUse.Port.ToString(),
                menuAlias,
                dvUser.User,
                DWCookie.PWD,
                Global.DWAuthMode,
                dvUser.Groups,
                string.Empty,
                Global.GetVEMSubscriberID(context.Session.SessionID),
                ref name2Calculate,
                ref d7CookieID);

            if (secure != string.Empty) return DVAsyncResult.Create(context, cb, new DVOutputFormatInfo(), new Exception(secure), extraData);

            string outputExt = Path.GetExtension(name2Calculate);
            return DVAsyncResult.Create(context, cb, DVBLL.DVOutputFormatInfo.FromExtension(outputExt), name2Calculate, d7CookieID, extraData);
        }

        /// <summary>
        /// Wraps an exception as a completed error result, choosing an output format so the
        /// matching renderer can present the error in the form the client expects. With no format
        /// parameter, a relative path's extension decides; with neither, Preview is used. Any
        /// explicit format is treated as a Google data table with that text as its label. If
        /// working out the format throws, a default DVOutputFormatInfo is used so Fail itself does
        /// not throw from that step.
        /// </summary>
        public static DVAsyncResult Fail(HttpContext context, AsyncCallback cb, NameValueCollection queryString, Exception ex, object extraData)
        {
            DVOutputFormatInfo outputFormatInfo = null;

            try
            {
                string format = DVQS.GetFormat(queryString);
                if (string.IsNullOrEmpty(format))
                {
                    string path = DVQS.GetRelativePath(queryString);
                    if (!string.IsNullOrEmpty(path))
                    {
                        outputFormatInfo = DVOutputFormatInfo.FromExtension(Path.GetExtension(path));
                    }
                    else
                    {
                        outputFormatInfo = new DVOutputFormatInfo { Format = DVOutputFormat.Preview, FormatLabel = format };
                    }
                }
                else
                {
                    outputFormatInfo = new DVOutputFormatInfo { Format = DVOutputFormat.GoogleDataTable, FormatLabel = format };
                }
            }
            catch
            {
                outputFormatInfo = new DVOutputFormatInfo();
            }

            return DVAsyncResult.Create(context, cb, outputFormatInfo, ex, extraData);
        }

        /// <summary>
        /// Main entry point. Order matters: the license check runs before any menu lookup or
        /// execution, and the Google data table send path runs before menu resolution because that
        /// request names no menu item that resolution could find. Every exception inside, including
        /// one from menu lookup, is caught and returned as a Fail result instead of propagating to
        /// the handler.
        /// </summary>
        public static DVAsyncResult Begin(HttpContext context, AsyncCallback cb, DVUser dvUser, NameValueCollection queryString, DWAsyncProcessMode mode, object extraData)
        {
            System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::Begin()");

            DVMenu dvMenu;
            DVMenuSharedFolderItem dvMenuPublishedFolderItem;
            DVMenuItem dvMenuFolderItem;
            DVFileItem dvFileItem;
            DVFileItem dvDataItem;
            DVMenuItem dvMenuDataItem;

            string secureWP = null;
            try
            {

                secureWP = CheckSecureUserAccessLicenseWP(context, DVBLL.DVLicense.ual_lictype.LIC_WEBPORTAL, dvUser.User);

                // A non-empty message from the license check means access is refused; the request
                // ends here with that message as its error.
                if (!string.IsNullOrEmpty(secureWP))
                {
                    return DWAsyncProcess.Fail(context, cb, queryString, new Exception(secureWP), extraData);
                }

                // Format matching is case-insensitive through ToLower, so "Google Data Table" also
                // takes this path; it applies only in Send mode.
                if (mode == DWAsyncProcessMode.Send &&
                DVQS.GetFormat(queryString) != null &&
                DVQS.GetFormat(queryString).ToLower() == "google data table")
                {
                    return BeginDynamic(context, cb, dvUser, queryString, extraData);
                }

                dvMenu = null;
                dvMenuPublishedFolderItem = null;
                dvMenuFolderItem = null;
                dvFileItem = null;
                dvDataItem = null;
                dvMenuDataItem = null;

                System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     DWDisplay.GetMenuItemFromQS()...");

                // Fills the six out variables from the user's menus and the query string; any of
                // them may come back null, which is why each case below checks the pieces it
                // needs.
                DWDisplay.GetMenuItemFromQS(dvUser,
                                            dvUser.DVMenus,
                                            queryString,
                                            false,
                                            mode,
                                            out dvMenu,
                                            out dvMenuPublishedFolderItem,
                                            out dvMenuFolderItem,
                                            out dvFileItem,
                                            out dvDataItem,
                                            out dvMenuDataItem);

                System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     DWDisplay.GetMenuItemFromQS() finished");

                // The node type is taken from the menu data item when one was found, otherwise
                // from the file data item.
                DWMenuItems.NodeType nt;
                if (dvMenuDataItem != null)
                {
                    nt = DWMenuItems.GetNodeType(dvMenuDataItem);
                }
                else
                {
                    nt = DWMenuItems.GetNodeType(dvDataItem);
                }

                switch (nt)
                {
                    case DWMenuItems.NodeType.Query:
                    case DWMenuItems.NodeType.Report:
                    case DWMenuItems.NodeType.Pivot:
                    case DWMenuItems.NodeType.Cube:
                    case DWMenuItems.NodeType.ReportBook:
                    case DWMenuItems.NodeType.CubeOlap:

                        // Both the menu and an executable item are required; if either is missing
                        // the case breaks out and the request ends as an ArgumentException
                        // failure.
                        DVMenuExeItem dvMenuExeItem = dvMenuDataItem as DVMenuExeItem;
                        if (dvMenu != null && dvMenuExeItem != null)
                        {
                            // The menu path comes from the item's own Menu property rather than
                            // from the resolved dvMenu.
                            return BeginDynamic(context, cb, dvUser, queryString, extraData, dvMenuExeItem.Menu.Path, dvMenuExeItem);
                        }
                        break;

                    case DWMenuItems.NodeType.File:

                        // Files in a published folder need both the folder item and the data item;
                        // the folder maps the data item to a real path.
                        if (dvMenuPublishedFolderItem != null &&
                        dvDataItem != null)
                        {
                            string path = dvMenuPublishedFolderItem.GetFilePath(dvDataItem);
                            return OpenFile(context, cb, extraData, path);
                        }
                        break;

                    case DWMenuItems.NodeType.LinkFile:

                        DVMenuLinkFileItem dvMenuLinkFileItem = dvMenuDataItem as DVMenuLinkFileItem;
                        if (dvMenuLinkFileItem != null)
                        {
                            return OpenFile(context, cb, extraData, dvMenuLinkFileItem.FilePath);
                        }
                        break;

                    case DWMenuItems.NodeType.DSV:

                        DVMenuDSVItem dvMenuDSVItem = dvMenuDataItem as DVMenuDSVItem;
                        if (dvMenuDSVItem != null)
                        {
                            // dvMenu is dereferenced for its alias here; if it were null, the
                            // catch block turns the exception into a Fail result.
                            return OpenWebVision(context, cb, extraData, dvMenu.Alias, dvUser, dvMenuDSVItem);
                        }
                        break;

                    case DWMenuItems.NodeType.EBIS:
                        DVMenuEBISItem dvMenuEBISItem = dvMenuDataItem as DVMenuEBISItem;
                        if (dvMenuEBISItem != null)
                        {
                            return OpenEBIS(context, cb, extraData, dvMenu.Alias, dvUser, dvMenuEBISItem);
                        }
                        break;

                    case DWMenuItems.NodeType.StaticQuery:
                    case DWMenuItems.NodeType.StaticReport:
                        DVMenuStaticItem dvMenuStaticItem = dvMenuDataItem as DVMenuStaticItem;
                        if (dvMenuStaticItem != null)
                        {
                            return OpenStatic(context, cb, extraData, dvMenuStaticItem);
                        }
                        break;

                    case DWMenuItems.NodeType.StaticCube:
                        DVMenuStaticCubeItem dvMenuStaticCubeItem = dvMenuDataItem as DVMenuStaticCubeItem;
                        if (dvMenuStaticCubeItem != null)
                        {
                            return OpenStatic(context, cb, extraData, dvMenuStaticCubeItem);
                        }
                        break;
                }

                System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     OUT DWAsyncProcess::Begin()");

                // Reached when the node type matched no case or a case lacked the objects it
                // needed; an ArgumentException with no message marks the request as unresolvable.
                return DWAsyncProcess.Fail(context, cb, queryString, new ArgumentException(), extraData);
            }
            catch (Exception ex)
            {
                return DWAsyncProcess.Fail(context, cb, queryString, ex, extraData);
            }
        }

        /// <summary>
        /// Lets a repeated request, for example a refresh while a report is still running, attach
        /// to the process already cached for the same user and query string instead of starting a
        /// second one. Only query strings with identical text share a process, since the cache key
        /// includes the query string.
        /// </summary>
        public static DVAsyncResult BeginOrWait(HttpContext context, AsyncCallback cb, DVUser dvUser, NameValueCollection queryString, DWAsyncProcessMode mode, object extraData)
        {
            System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN DWAsyncProcess::BeginOrWait()");

            DVAsyncProcessResult res = Global.AsyncProcessCache.Get(dvUser, queryString);

            DVAsyncResult ar = null;

            if (res != null)
            {
                ar = DVAsyncProcess.BeginWaitOnProcess(context, cb, res, extraData);
            }
            else
            {
                ar = Begin(context, cb, dvUser, queryString, mode, extraData);
            }

            System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     OUT DWAsyncProcess::BeginOrWait()");

            return ar;

        }

        /// <summary>
        /// Looks up the running process for this user and query string and passes it to
        /// CancelExecute; the lookup yields null when nothing is cached, such as for file or static
        /// requests.
        /// </summary>
        public static void Cancel(DVUser dvUser, NameValueCollection queryString)
        {
            DVAsyncProcessResult res = Global.AsyncProcessCache.Get(dvUser, queryString);

            DVAsyncProcess.CancelExecute(res);
        }

        /// <summary>
        /// Drops the cache entry so the next BeginOrWait with this query string starts a fresh
        /// execution rather than reusing the old result.
        /// </summary>
        public static void Reset(DVUser dvUser, NameValueCollection queryString)
        {
            Global.AsyncProcessCache.Remove(dvUser, queryString);
        }

        /// <summary>
        /// Returns None when no cached process exists, which includes requests served directly from
        /// files, since those are never cached.
        /// </summary>
        public static DVAsyncStatus Status(DVUser dvUser, NameValueCollection queryString)
        {
            DVAsyncProcessResult res = Global.AsyncProcessCache.Get(dvUser, queryString);

            if (res == null) return DVAsyncStatus.None;

            return res.Status;
        }

        /// <summary>
        /// Null both when nothing is cached and when the cached process recorded no error.
        /// </summary>
        public static Exception Error(DVUser dvUser, NameValueCollection queryString)
        {
            DVAsyncProcessResult res = Global.AsyncProcessCache.Get(dvUser, queryString);

            if (res == null) return null;

            return res.Error;
        }

        /// <summary>
        /// Chooses the renderer for a finished result from its output format and, where needed, the
        /// lower-cased file extension, so ".CNDR" matches ".cndr". An unknown format gives Internet
        /// Explorer an iframe renderer and other browsers the generic one. Dashboard-style
        /// extensions under the default branch throw when Global.IsLicenceReporting is false; that
        /// exception is not caught here or in Display, Send or Download.
        /// </summary>
        private static IDWData GetIDWData(DVAsyncResult result)
        {
            DVOutputFormatInfo formatInfo = result.OutputFormat;
            string outputPath = result.OutputPath;

            switch (formatInfo.Format)
            {
                case DVOutputFormat.Unknown:
                    if (result.Context.Request.Browser.Browser == "IE")
                        return new DWDataIFrame();
                    else
                        return new DWDataGeneric();

                case DVOutputFormat.HTML:

                    // HTML output is normally rendered as HTML, except a ".cndr" file, which gets
                    // its own renderer.
                    if (!string.IsNullOrEmpty(outputPath))
                    {
                        string ext = Path.GetExtension(outputPath).ToLower();
                        switch (ext)
                        {
                            case ".cndr":
                                return new DWDataCNDR();
                        }
                    }

                    return new DWDataHTML();

                case DVOutputFormat.XML:

                    // XML output with a ".cndc" or ".cndp" extension uses the CNDC renderer; other
                    // XML uses the plain XML renderer.
                    if (!string.IsNullOrEmpty(outputPath))
                    {
                        string ext = Path.GetExtension(outputPath).ToLower();
                        switch (ext)
                        {
                            case ".cndc":
                            case ".cndp":
                                return new DWDataCNDC();
                        }
                    }

                    return new DWDataXML();

                case DVOutputFormat.GoogleDataTable:

                    // Google-data-table results are told apart by label: Preview and REST both
                    // render as preview, PivotDataTable as pivot data, WebQuery through the
                    // web-query renderer, and an unmatched label falls back to generic.
                    if (formatInfo.FormatLabel == DVBLL.DVOutputFormatInfo.Preview)
                    {
                        return new DWDataPreview();
                    }

                    if (formatInfo.FormatLabel == DVBLL.DVOutputFormatInfo.GoogleDataTable)
                    {
                        // AsyncState is converted with "as", so if the result's state is not a
                        // DataSourceRequest the renderer receives null.
                        return new DWDataGCD(result.AsyncState as ZalviRo.Web.Google.Visualization.DataSource.DataSourceRequest);
                    }
                    else if (formatInfo.FormatLabel == DVBLL.DVOutputFormatInfo.PivotDataTable)
                    {
                        return new DWDataPTD();
                    }
                    else if (formatInfo.FormatLabel == DVBLL.DVOutputFormatInfo.REST)
                    {
                        return new DWDataPreview();
                    }
                    else if (formatInfo.FormatLabel == DVBLL.DVOutputFormatInfo.WebQuery)
                    {
                        return new DWDataWQ();
                    }
                    return new DWDataGeneric();
                default:

                    // For all other formats the extension decides. ".xgc", ".xpt", ".cndr",
                    // ".cndc" and ".cndp" each require the reporting license; ".xml", ".htm" and
                    // ".html" use the XML renderer without that check; anything else, or no path,
                    // is generic.
                    if (!string.IsNullOrEmpty(outputPath))
                    {
                        string ext = Path.GetExtension(outputPath).ToLower();
                        switch (ext)
                        {
                            case ".xgc":
                                {
                                    if (!Global.IsLicenceReporting)
                                    {
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    }
                                    return new DWDataXGC();
                                }

                            case ".xpt":
                                {
                                    if (!Global.IsLicenceReporting)
                                    {
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    }
                                    return new DWDataXPT();
                                }
                            case ".cndr":
                                {
                                    if (!Global.IsLicenceReporting)
                                    {
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    }
                                    return new DWDataCNDR();
                                }

                            case ".cndc":
                            case ".cndp":
                                {
                                    if (!Global.IsLicenceReporting)
                                    {
                                        throw new Exception(Resources.Resources.SSD_Dashboards_NotAllowed);
                                    }
                                    return new DWDataCNDC();
                                }

                            case ".xml":
                            case ".htm":
                            case ".html":
                                return new DWDataXML();
                        }
                    }

                    return new DWDataGeneric();
            }
        }

        /// <summary>
        /// Routes a finished result to one of three handlers. Nothing happens when the result has
        /// no HttpContext. Cancelled and Error statuses call the error handler, the first with a
        /// resource message, the second with the stored exception. Success and every other status
        /// count as success only if the output file exists; otherwise the result is invalid. A null
        /// handler is skipped, but cookie and cache side effects still run.
        /// </summary>
        private static void End(DVAsyncResult result,
                                ProcessSuccess onSucess,
                                ProcessError onError,
                                ProcessInvalid onInvalid)
        {
            HttpContext context = result.Context;
            DVAsyncStatus status = result.Status;

            if (context != null)
            {
                switch (status)
                {
                    case DVAsyncStatus.Cancelled:
                        if (onError != null)
                        {
                            // Expires of -1 marks the response as already expired so browsers do
                            // not cache an error page.
                            context.Response.Expires = -1;
                            onError(context, new Exception(Resources.Resources.Status_Cancelled));
                        }
                        break;

                    case DVAsyncStatus.Error:
                        if (onError != null)
                        {
                            context.Response.Expires = -1;
                            onError(context, result.Error);
                        }
                        break;

                    case DVAsyncStatus.Success:
                    default:

                        string outputPath = result.OutputPath;

                        if (!string.IsNullOrEmpty(outputPath) &&
                        File.Exists(outputPath))
                        {
                            // A cookie id returned by WebVision or EBIS runs is written back
                            // before the content is sent, so the client holds it for later
                            // requests.
                            if (result.CookieID != null)
                            {
                                DWCookie.SetD7CookieID(context, result.CookieID);
                            }
                            if (onSucess != null)
                            {
                                // A positive cache timeout from the query string lets the response
                                // be cached that many minutes: 15 sets expiry 15 minutes from now.
                                // Zero or a negative value expires the response immediately
                                // instead.
                                int cacheTimeout = DVQS.GetCacheTimeout(context.Request.QueryString);
                                if (cacheTimeout > 0)
                                {
                                    context.Response.Cache.SetExpires(DateTime.Now.AddMinutes(cacheTimeout));
                                }
                                else
                                {
                                    context.Response.Expires = -1;
                                }
                                onSucess(context, outputPath);
                            }
                        }
                        else
                        {
                            // A missing output file means the cached process result is stale;
                            // removing it makes the next BeginOrWait run the process again instead
                            // of returning the same missing path.
                            if (result is DVAsyncProcessResult)
                            {
                                Global.AsyncProcessCache.Remove(result as DVAsyncProcessResult);
                            }

                            if (onInvalid != null)
                            {
                                context.Response.Expires = -1;
                                onInvalid(context, outputPath);
                            }
                        }

                        break;
                }
            }
        }


        /// <summary>
        /// Completion callback for on-screen display; inputs that are not a DVAsyncResult are
        /// ignored. Renderer choice can throw for unlicensed dashboard files, and that exception
        /// reaches the caller.
        /// </summary>
        public static void Display(IAsyncResult result)
        {
            DVAsyncResult ar = result as DVAsyncResult;

            if (ar != null)
            {
                IDWData dw = GetIDWData(ar);
                End(ar, dw.SuccessDisplay, dw.ErrorDisplay, dw.InvalidDisplay);
            }
        }

        /// <summary>
        /// Same flow as Display but uses the renderer's send handlers, for results returned as data
        /// to a client.
        /// </summary>
        public static void Send(IAsyncResult result)
        {
            DVAsyncResult ar = result as DVAsyncResult;

            if (ar != null)
            {
                IDWData dw = GetIDWData(ar);
                End(ar, dw.SuccessSend, dw.ErrorSend, dw.InvalidSend);
            }
        }

        /// <summary>
        /// Same flow as Display but uses the renderer's download handlers, for results delivered as
        /// a file.
        /// </summary>
        public static void Download(IAsyncResult result)
        {
            DVAsyncResult ar = result as DVAsyncResult;

            if (ar != null)
            {
                IDWData dw = GetIDWData(ar);
                End(ar, dw.SuccessDownload, dw.ErrorDownload, dw.InvalidDownload);
            }
        }

    }
}
