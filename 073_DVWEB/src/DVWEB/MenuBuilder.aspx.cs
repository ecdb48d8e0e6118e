/*
 * Serves an administrator-only page that hosts a browser-side web menu editor, plus the static
 * page methods the editor calls. On the first GET it binds a three-level breadcrumb, sets the
 * title, and emits startup script with icon base URLs, the show-IDs flag and every localized
 * string of the menu builder as JSON. The page methods list and upload custom icons, load and save
 * menu files, manage per-user edit locks on those files, and return lookup lists. Each page method
 * checks the administrator right first and rethrows failures as a SoapException carrying the
 * original message. Locking runs through SetWebMenuLock, UpdateWebMenuLock and RemoveLockWebMenu,
 * and LoadWebMenu and SaveWebMenu also release the caller's lock when they fail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.Xml.Serialization;

using Newtonsoft.Json;

using ZalviRo.Core;
using ZalviRo.Driver.Interop;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.MenuBuilder;

using MenuLink = DVWEB.DWMenuItems.MenuLink;
using DVBLL;

namespace DVWEB
{
    public partial class DVWEB_Secure_MenuBuilder : System.Web.UI.Page
    {
        #region WEB EVENTS
        /// <summary>
        /// Builds the breadcrumb entry for this page from the request path and the section title;
        /// it is the last breadcrumb, so its text becomes the page title.
        /// </summary>
        MenuLink GetCurrentPageLink()
        {
            return new MenuLink() { URL = Request.Url.AbsolutePath, Text = Resources.MenuBuilder.MenuBuilderSectionTitle, target = "_self" };
        }
        /// <summary>
        /// The rights check comes before the theme assignment, so a non-administrator gets a 403
        /// before any theming or loading happens; ASP.NET accepts Page.Theme only up to PreInit,
        /// which is why it is set here.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            // Only administrators may use the web menu builder
            if (!(DWState.DVUser.IsAdministrator))
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }

            Page.Theme = DVWEB.DWCookie.Theme;
        }
        protected override void InitializeCulture()
        {
            // Applies the application's culture setup before the base implementation runs, so the
            // resources read later resolve in that culture.
            DWWebInfo.InitializeCulture();
            base.InitializeCulture();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks only refresh session handling; breadcrumbs, title and client script are
            // produced only on the initial request.
            if (IsPostBack)
            {
                DVWEB.Global.ManageNewSession(Session, Response);
            }
            else
            {
                // Order matters: home, current navigation section, then this page, because the
                // last entry supplies the page title.
                List<MenuLink> menuLinkList = new List<MenuLink>()
                {
                    DWState.GetHomeRootLink(""),
                    DWState.GetCurrentNavMenuSectionLink(""),
                    GetCurrentPageLink()
                };
                // Select is deferred, so DataBind and Last() each re-project the three links; the
                // projection keeps text, URL and target in that order.
                IEnumerable<h<string, string, string>> breadcrumbs = menuLinkList.Select(lnk => new h<string, string, string>(lnk.Text, lnk.URL, lnk.target));

                ctrlNavBar.DataSource = breadcrumbs;
                ctrlNavBar.DataBind();
                // With the list above, the title text is always the menu builder section title
                // from GetCurrentPageLink.
                Page.Title = DWDisplay.BuildPageTitle(breadcrumbs.Last().Text);
                // The master page must contain a ScriptManager with this ID; enabling page methods
                // is what lets the editor's script call the static WebMethod members below.
                ScriptManager scrptMngr = (ScriptManager)Master.FindControl("ScriptManager1");
                scrptMngr.EnablePageMethods = true;

                // The key guards against registering the same script blocks twice within one
                // request.
                if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoWebMenuBuilder"))
                {
                    // Resolves the app-relative folder to an absolute virtual path, for example an
                    // application rooted at /dv yields /dv/Images/CustomIcos/; the client prefixes
                    // icon file names with it.
                    string customIcosUrl = VirtualPathUtility.ToAbsolute(new StringBuilder("~/Images/CustomIcos/").ToString());

                    // Theme-specific image folder, for example theme Blue gives
                    // ~/App_Themes/Blue/Images/; LoadWebMenu maps the same folder on disk.
                    StringBuilder sbOldImgsPath = new StringBuilder("~/App_Themes/");
                    sbOldImgsPath.Append(DWCookie.Theme);
                    sbOldImgsPath.Append("/Images/");
                    string oldIcosUrl = VirtualPathUtility.ToAbsolute(sbOldImgsPath.ToString());

                    // First script block declares three client globals; the URLs are inserted
                    // between single quotes exactly as resolved.
                    StringBuilder sbRegister = new StringBuilder();
                    sbRegister.Append("<script type=\"text/javascript\">\n");
                    sbRegister.Append("var _icoBaseUrl = '");
                    sbRegister.Append(customIcosUrl);
                    sbRegister.Append("';\n");
                    sbRegister.Append("var _oldIcoBaseUrl = '");
                    sbRegister.Append(oldIcosUrl);
                    sbRegister.Append("';\n");
                    sbRegister.Append("var _ShowIDs = ");
                    // Writes a JavaScript boolean literal from the cookie value that SetShowIDs
                    // stores.
                    sbRegister.Append(DWCookie.WebMenuShowIDs ? "true" : "false");
                    sbRegister.Append(";\n</script>");

                    // load resources from language file
                    ResourceSet resourceSet = Resources.MenuBuilder.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
                    Dictionary<string, string> trads = new Dictionary<string, string>();
                    foreach (DictionaryEntry entry in resourceSet)
                    {
                        // Indexer assignment, so a repeated key overwrites instead of throwing.
                        trads[entry.Key.ToString()] = entry.Value.ToString();
                    }
                    // Add generic resource needed
                    trads["WarningUnsaved"] = Resources.Resources.WarningUnsaved;
                    // serialize in JSON to pass obj in client side
                    string trads_json = JsonConvert.SerializeObject(trads);
                    sbRegister.Append("<script type=\"text/javascript\"");
                    sbRegister.Append(">\n var _zalviroWebMenuRes = ");
                    sbRegister.Append(trads_json);
                    sbRegister.Append(";\n</script>");

                    // Both script blocks go out in one registration under the key tested above.
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoWebMenuBuilder", sbRegister.ToString());
                }

            }
        }
        #endregion

        #region ADVANCED ACTIONS
        /// <summary>
        /// Maps the custom icon folder to its physical path and creates it when absent, so the
        /// listing, upload and load methods can rely on it existing.
        /// </summary>
        protected static string GetCustomIcosPath()
        {
            string customIcoPath = HttpContext.Current.Server.MapPath("~/Images/CustomIcos");
            using (ZalviroFileManagement fmgr = new ZalviroFileManagement())
            {
                if (!Directory.Exists(customIcoPath))
                {
                    DVMenuBuilder.CreateCustomIcoDir(customIcoPath);
                }
            }
            return customIcoPath;
        }
        // Extensions of the image files that custom icons may be
        private static readonly string[] CustomIcoExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tiff", ".svg" };
        /// <summary>
        /// Static page methods are invoked without the page lifecycle, so OnPreInit never runs for
        /// them; each one calls this first. It throws outside the try blocks, so a refusal stays an
        /// HttpException 403.
        /// </summary>
        private static void CheckAdministrator()
        {
            // Only administrators may use the web menu builder
            if (!(DWState.DVUser.IsAdministrator))
            {
                throw new HttpException(403, Resources.Resources.PageForbidden);
            }
        }
        /// <summary>
        /// Returns only file names, not paths, filtered case-insensitively by the allowed
        /// extensions and sorted; for example Logo.PNG is kept and notes.txt is dropped.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static string[] GetAvailableCustomIcos()
        {
            CheckAdministrator();
            try
            {
                string customIcoPath = GetCustomIcosPath();
                DirectoryInfo dirIcos = new DirectoryInfo(customIcoPath);
                return dirIcos.GetFiles("*.*").Where(f => CustomIcoExtensions.Contains(f.Extension, StringComparer.InvariantCultureIgnoreCase)).Select(f => f.Name).OrderBy(f => f).ToArray();
            }
            catch (Exception ex)
            {
                // The message is written to the ASP.NET trace before the generic fault is raised,
                // with the original exception attached as inner.
                HttpContext.Current.Trace.Write("DVWEB_Secure_MenuBuilder.GetAvailableCustomIcos() ERROR", ex.Message);
                throw new System.Web.Services.Protocols.SoapException("An error occured when getting list of available custom icons.", System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        /// <summary>
        /// Expects data as a data URL; for data:image/png;base64,iVBOR... the regex captures type
        /// png;base64 and data iVBOR..., the part after the first comma.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static void UploadCustomIco(string data, string filename)
        {
            CheckAdministrator();
            try
            {
                string regex_base64 = "data:image/(?<type>.+?),(?<data>.+)";
                string bContent64 = System.Text.RegularExpressions.Regex.Match(data, regex_base64).Groups["data"].Value;
                // Decoding happens before the name and extension checks, so malformed base64 fails
                // with a FormatException first.
                byte[] bContent = Convert.FromBase64String(bContent64);
                // Path.GetFileName keeps only the last segment, so a name such as sub\icon.png is
                // written as icon.png directly in the icon folder.
                string filepath = Path.Combine(GetCustomIcosPath(), Path.GetFileName(filename));
                if (!CustomIcoExtensions.Contains(Path.GetExtension(filepath), StringComparer.InvariantCultureIgnoreCase))
                {
                    throw new Exception("The file type is not allowed.");
                }
                // Existing files are never overwritten; the thread culture is switched to the
                // cookie language so the resource message comes back localized.
                if (File.Exists(filepath))
                {
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(DWCookie.Language);
                    Thread.CurrentThread.CurrentUICulture = ci;
                    Thread.CurrentThread.CurrentCulture = ci;
                    throw new Exception(Resources.MenuBuilder.ExistingFile);
                }

                File.WriteAllBytes(filepath, bContent);
            }
            catch (Exception ex)
            {
                // Every failure, including the extension and existing-file errors, reaches the
                // client as this fault with its message.
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        
        /// <summary>
        /// Validates the path, resolves the theme image folder and the custom icon folder on disk,
        /// and delegates the load; any failure releases the caller's lock on that file before
        /// rethrowing.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static ZalviRoMenu LoadWebMenu(string wmuFile)
        {
            CheckAdministrator();
            try
            {
                if (!DVWEB.Global.IsFilePathValid(wmuFile))
                {
                    throw new Exception(Resources.MenuBuilder.UnauthWMUFile); // Unauthorized file path
                }
                string htmlImgsPath = HttpContext.Current.Server.MapPath($"~/App_Themes/{DWCookie.Theme}/Images/");
                string customIcosPath = GetCustomIcosPath();
                return DVMenuBuilder.LoadWebMenu(DWState.DVUser, wmuFile, htmlImgsPath, customIcosPath);
            }
            catch (Exception ex)
            {
                DVMenuBuilder.RemoveLockWebMenu(wmuFile, DWState.DVUser);
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        /// <summary>
        /// A path without an extension gets .wmu, for example menus/main becomes menus/main.wmu
        /// while main.txt is kept; the possibly changed path is returned so the client knows the
        /// real file name.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static string SaveWebMenu(ZalviRoMenu zalviroMenu, string wmuFile)
        {
            CheckAdministrator();
            try
            {
                if (!DVWEB.Global.IsFilePathValid(wmuFile))
                {
                    throw new Exception("The destination path is not valid!");
                }
                if (!Path.HasExtension(wmuFile))
                {
                    wmuFile = Path.ChangeExtension(wmuFile, ".wmu");
                }
                DVMenuBuilder.SaveWebMenu(DWState.DVUser, zalviroMenu, wmuFile);
                return wmuFile;
            }
            catch (Exception ex)
            {
                // Uses wmuFile as it stands at the failure point, which is the .wmu form once the
                // extension has been added.
                DVMenuBuilder.RemoveLockWebMenu(wmuFile, DWState.DVUser);
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        /// <summary>
        /// Helper for SetWebMenuLock rather than a page method; on success lockedByUser is the
        /// current user, and on failure it holds the name of the user who has the lock.
        /// </summary>
        public static bool TryLockWebMenu(string wmuFilepath, out string lockedByUser)
        {
            lockedByUser = DWState.DVUser.User;

            if (!DVMenuBuilder.LockWebMenu(wmuFilepath, DWState.DVUser))
            {
                lockedByUser = DVMenuBuilder.GetWebMenuCurrentUser(wmuFilepath);
                return false;
            }
            return true;
        }
        [WebMethod(EnableSession = true)]
        public static void SetWebMenuLock(string wmuFilepath, bool bOpen)
        {
            CheckAdministrator();
            try
            {
                if (!TryLockWebMenu(wmuFilepath, out string lockedByUser))
                {
                    string errorMsgOpen;
                    string errorMsgInitializeLock;
                    // This reserved holder name gets a message without a user name; any other
                    // holder is named in the message.
                    if (lockedByUser == "__zalviroBuildMnuApp")
                    {
                        errorMsgOpen = "The menu is locked on the server. Do you want to open it in read only mode?";
                        errorMsgInitializeLock = $"Error: the menu locked by another user on the server.";
                    }
                    else
                    {
                        errorMsgOpen = $"The menu is locked by another user ({lockedByUser}). Do you want to open it in read only mode?";
                        errorMsgInitializeLock = $"Error: the menu locked by another user ({lockedByUser}).";
                    }
                    // With bOpen true the message is a question so the client can offer read-only
                    // mode; otherwise it reports the lock failure.
                    string errorMsg = bOpen ? errorMsgOpen : errorMsgInitializeLock;
                    throw new Exception(errorMsg);
                }
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        /// <summary>
        /// Renews a lock only while the current user still holds it; if someone else took the file
        /// the client gets the read-only notice, otherwise the lock is taken again through
        /// SetWebMenuLock, which repeats the administrator check.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static void UpdateWebMenuLock(string wmuFilepath, bool bOpen)
        {
            CheckAdministrator();
            try
            {
                // If a user can take back control over a non-updated file he is editing
                if (!DVMenuBuilder.IsWebMenuLockedByUser(wmuFilepath, DWState.DVUser))
                {
                    throw new System.Web.Services.Protocols.SoapException("Another user has taken control of the Web Menu you are editing. You are now in read only mode.", System.Web.Services.Protocols.SoapException.ServerFaultCode);
                }
                SetWebMenuLock(wmuFilepath, bOpen);
            }
            catch (Exception ex)
            {
                // The SoapException thrown above is caught here and wrapped again, keeping its
                // message.
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        [WebMethod(EnableSession = true)]
        public static bool RemoveLockWebMenu(string wmuFilepath)
        {
            CheckAdministrator();
            try
            {
                // An empty or null path returns false without calling the lock store.
                if (string.IsNullOrEmpty(wmuFilepath))
                {
                    return false;
                }
                return DVMenuBuilder.RemoveLockWebMenu(wmuFilepath, DWState.DVUser);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static string[] GetSecuredDatasources()
        {
            CheckAdministrator();
            try
            {
                // Returns the secured data sources of the current user's company as an array.
                return DWSecure.GetAllSecuredDatasources(DWState.DVUser.Company).ToArray();
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static ZalviRoOutputFormat[] GetExportOutputFormats()
        {
            CheckAdministrator();
            try
            {
                // Passes the current user to get the output formats the editor can offer for
                // exports.
                return DVMenuBuilder.GetExportOutputFormats(DWState.DVUser);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static ZalviRoFolderContent GetFolderContent(string path, string extension, bool bOnlyFolders)
        {
            CheckAdministrator();
            try
            {
                // Lists the contents of a folder, optionally filtered by extension or limited to
                // subfolders.
                return FileManager.GetFolderContent(path, extension, bOnlyFolders);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static string[] GetQueriesNames(string wfvPath)
        {
            CheckAdministrator();
            try
            {
                // Returns the query names found in the given file; the two methods below do the
                // same for reports and cubes.
                return DVMenuBuilder.GetQueriesNames(wfvPath);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static string[] GetReportsNames(string wfvPath)
        {
            CheckAdministrator();
            try
            {
                return DVMenuBuilder.GetReportsNames(wfvPath);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static string[] GetCubesNames(string wfvPath)
        {
            CheckAdministrator();
            try
            {
                return DVMenuBuilder.GetCubesNames(wfvPath);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static List<string> GetAllMimeTypes()
        {
            CheckAdministrator();
            try
            {
                // Returns the application's MIME type list unchanged.
                return DVWEB.Global.GetListMimeTypes();
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static Dictionary<string, string> GetMapMimeTypeByExt()
        {
            CheckAdministrator();
            try
            {
                // Returns the application's extension-to-MIME-type map unchanged.
                return DVWEB.Global.GetMapMimeTypeByExt();
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static bool FileExists(string filepath)
        {
            CheckAdministrator();
            try
            {
                // Applies the same .wmu default as SaveWebMenu, so the check matches the file a
                // save would write.
                if (!Path.HasExtension(filepath))
                {
                    filepath = Path.ChangeExtension(filepath, ".wmu");
                }
                return FileManager.FileExists(filepath);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public static void SetShowIDs(bool bShow)
        {
            CheckAdministrator();
            try
            {
                // Persists the choice in the cookie; the next initial load emits it as _ShowIDs.
                DWCookie.SetWebMenuShowIDs(HttpContext.Current, bShow);
            }
            catch (Exception ex)
            {
                throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode, ex);
            }
        }
        #endregion
    }
}
