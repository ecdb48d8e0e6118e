/*
 * Shows a Power BI report for a PBIX file that belongs to a menu shared folder. Page_Load resolves
 * the menu item, logs the access, and derives from the tenant and full file path a stable key and
 * report name. It uploads the PBIX when the report is missing, when an upload is forced, or when
 * the file's SHA-512 differs from the hash last recorded for that key. It then polls until the
 * report is visible and requests a dataset refresh, retrying once through a redirect on HTTP 429,
 * and writes the token, embed URL and flags into text boxes for the client. A process-wide map of
 * key to content hash is loaded from an XML file on first use and written back when that map is
 * finalized.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using C = ZalviRo.Core;
using H = System.Web.HttpUtility;
using G = DVWEB.Global;
using S = ZalviRo.Configuration.Common;
using V = ZalviRo.Core.Collections.Generic;
using W = ZalviRo.Core.Win32;
using X =System.Xml.Serialization;

using DVBLL;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.Core;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Objects;
using ZalviRo.Web;
using System.Web;

namespace DVWEB.Menus
{
    public partial class ShowPBIReport : System.Web.UI.Page
    {
        /// <summary>
        /// Each accessor re-reads the query string through the DVQS helpers on every access.
        /// </summary>
        protected string MenuID { get { return DVQS.GetMenuAlias(Request.QueryString); } }
        protected string MenuItemID { get { return DVQS.GetMenuItemId(Request.QueryString); } }
        protected string MenuItemType { get { return DVQS.GetItemType(Request.QueryString); } }
        protected string MenuItemName { get { return DVQS.GetItemName(Request.QueryString); } }
        protected string FileItemID { get { return DVQS.GetRelativePath(Request.QueryString); } }
        protected string FileItemType { get { return DVQS.GetType(Request.QueryString); } }

        /// <summary>
        /// Separator placed between the tenant id, hash and path in the strings hashed below.
        /// </summary>
        private const char Utf16PrivateUserAreaFirstChar = '\uE000';
        private const char Utf16PrivateUserAreaLastChar = '\uF8FF';

        /// <summary>
        /// Every access goes through GetInstance, which takes a lock; all requests in the process
        /// share the one map.
        /// </summary>
        private static MapUniqueIDPBIXFilePathToFileContentSHA512 Map
        {
            get { return MapUniqueIDPBIXFilePathToFileContentSHA512.GetInstance(); }
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            string errorMessageToDisplayInPage = null;

            DVMenu m = null;
            DVMenuSharedFolderItem sf = null;
            DVMenuItem c = null;
            DVFileItem fileItem = null;
            DVFileItem userFileItem = null;
            DVMenuItem uc = null;

            DVUser dvUser = DWState.DVUser;
            string user = DVSecurity.BuildDVUser(dvUser.AuthMode, dvUser.User);
            string pwd = DVSecurity.BuildDVPassword(dvUser.AuthMode, DWCookie.PWD);

            bool strictThrowWhenNotFound = false;

            DWDisplay.GetMenuItem(dvUser, dvUser.DVMenus, MenuID, MenuItemID, FileItemID, FileItemType, MenuItemType, MenuItemName, strictThrowWhenNotFound, 
                ref m, ref sf, ref c, ref fileItem, ref userFileItem, ref uc);

            // Send a LEO informing that a PBIX was accessed
            if (fileItem != null)
            {
                DVLeo.SendLeoMenuItemAccess(new DVLeoItemAccessParam()
                {
                    Time = DateTime.Now,
                    User = DWState.DVUser.User,
                    IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                    CnxID = DWState.LeoCnxID,
                    MenuID = MenuID,
                    MenuItemID = MenuItemID,
                    MenuItemPath = fileItem.ItemPath ,
                    MenuItemName = fileItem.DisplayName,
                    MenuItemType = "PBIX",
                    Url = Context.Request.Url.OriginalString,
                }); 
            }
            else
            {
                // Without a resolved file item there is no path to upload, so the page stops
                // before any Power BI call.
                throw new Exception("The file is not valid!");
            }


            // The full path on disk feeds both the report key and the content hash.
            string pathToPbixFile = sf.GetFullFilePath(fileItem.RelPath, true);
            
            try
            {
                IPowerBIRestClient2 client = new PowerBIRestClient(DVBLL.PowerBI.Helper.GetPowerBITenantId(user));
                string selectedDatasource = DVBLL.PowerBI.Helper.GetDataSourceToUseForPowerBIReportsSupport(user);

                {
                    // Only the proxy is kept; the out flag from the lookup is discarded.
                    bool _; client.Proxy = DVBLL.PowerBI.Helper.GetPowerBIProxy(user, out _);
                }
                client.Authorization = DVBLL.PowerBI.Helper.GetPowerBIAccessToken(this);

                byte[] hash = null;
                string key = null;
                // Tenant and path together identify the report, e.g. tenant "t1" and path
                // "C:\r\a.pbix" give "t1", the separator, then "C:\r\a.pbix".
                string uniqueId = client.TenantId + Utf16PrivateUserAreaFirstChar.ToString() + pathToPbixFile;
                W.Kernel.OutputDebugString("$$$ SHOWPBIREPORT: Building hash for [" + uniqueId + "] and [" + pathToPbixFile + "] to MS Cloud\n");
                // Passing true wipes uniqueId after hashing; it is not used again.
                hash = Sha512(uniqueId, true);
                key = BitConverter.ToString(hash) + Utf16PrivateUserAreaFirstChar.ToString() + pathToPbixFile;
                // The key is the hex of a second SHA-512 over the first hash, the separator and
                // the path; BitConverter output for 64 bytes is 191 characters (128 hex digits
                // plus 63 dashes).
                key = BitConverter.ToString(Sha512(key, false));
                // The key (tenant and full path) is added to the name, so two files of the same name
                // in different folders are two reports.
                string reportName;
                using (var md5 = MD5.Create())
                {
                    // MD5 yields exactly the 16 bytes the Guid constructor needs, and "N" formats
                    // them as 32 hex digits, so "Sales.pbix" becomes "Sales_" followed by those
                    // digits.
                    reportName = Path.GetFileNameWithoutExtension(pathToPbixFile) + "_" + new Guid(md5.ComputeHash(Encoding.Unicode.GetBytes(key))).ToString("N");
                }
                // From here on, hash holds the file content digest that is compared with and
                // stored in the map.
                hash = FileContentSha512(pathToPbixFile);

                bool wasUploaded = false;
                string targetWorkspace = DVBLL.PowerBI.Helper.GetPowerBITargetWorkspace(user);
                // A blank workspace setting leaves groupId null; otherwise the workspace name is
                // resolved to an id through the cache.
                string groupId = string.IsNullOrWhiteSpace(targetWorkspace) ? null : DVBLL.PowerBI.Helper.GroupsCache.GetGroupId(client, targetWorkspace);

                IPBIReport report = client.LookupReport(reportName, groupId);

                // One-shot flag added by the 429 redirect below; it forces a re-upload and stops a
                // second redirect.
                bool pbixEmbedTrialInvalidateHashOnce = Request.QueryString["forced_invalid_pbix_hash_once"] != null;

                // Upload when forced by the query, when the report does not exist yet, or on the
                // 429 retry; otherwise only when the content hash differs from the recorded one.
                if (Request.QueryString["force_invalid_pbix_hash"] != null || report == null || pbixEmbedTrialInvalidateHashOnce)
                {
                    wasUploaded = true;
                }
                else
                {
                    wasUploaded = FileHasChanged(key, hash);
                }

                if (wasUploaded)
                {
                    // Cleared so the polling loop looks the report up again after the upload.
                    report = null;
					// A named mutex built from the key serializes uploads of the same report;
					// GetMutex is called with lockNow true, and the finally releases it even when
					// the upload throws.
					using (Mutex m0 = GetMutex(key))
					{
						try
						{
							client.UploadPBIX(pathToPbixFile, reportName, "CreateOrOverwrite", groupId);
							W.Kernel.OutputDebugString("$$$ SHOWPBIREPORT: sending [" + pathToPbixFile + "] as [" + reportName + "] to MS Cloud\n");
						}
						finally
						{
							m0.ReleaseMutex();
						}
					}
                }

                if (wasUploaded)
                {
                    // One pause after an upload, before polling starts.
                    Thread.Sleep(1000);
                }

                {
                    // At most five lookups with a 200 ms sleep after each miss, about one second
                    // beyond the initial pause; a report still missing after that ends the request
                    // with an exception.
                    int trials = 5;
                    while (trials-- > 0)
                    {
                        if (report == null)
                        {
                            report = client.LookupReport(reportName, groupId);
                        }
                        if (report != null)
                        {
                            break;
                        }
                        Thread.Sleep(200);
                    }
                    if (report == null)
                    {
                        throw new Exception("The [" + reportName + "] ("+ pathToPbixFile + ") is not yet available in Power BI Web. Please try again.");
                    }
                }

                if (key != null)
                {
                    // The hash is recorded only after the report is confirmed present, so a failed
                    // upload leaves the old entry or none and the next load uploads again.
                    Map[key] = hash;
                }

                NameValueCollection q = Request.QueryString;
                bool refreshData = q["__cndpbi_refresh"].ToBoolean(false, true);

                // The parsed value is overridden, so a refresh is requested on every load whenever
                // the report has a dataset id.
                refreshData = true;

                if ((wasUploaded == true || refreshData == true) && 
                    !string.IsNullOrWhiteSpace(report.DatasetId))
                {
                    try
                    {
                        try
                        {
                            client.RefreshDataset(report.DatasetId, groupId);
                        }
                        catch (System.Net.WebException ex)
                        {
                            System.Net.WebException ex2 = ex;

                            // The Power BI exception can wrap the WebException that carries the
                            // HTTP response, so the inner one is used to read the status code.
                            PBIWebException pbEx = ex as PBIWebException;
                            if (pbEx != null && pbEx.InnerException is System.Net.WebException)
                            {
                                ex2 = pbEx.InnerException as System.Net.WebException;
                            }

                            HttpWebResponse res = ex2.Response as HttpWebResponse;
                            // On HTTP 429 the page redirects to its own URL with
                            // forced_invalid_pbix_hash_once=1 after a 3 s wait; that load
                            // re-uploads and, if it gets 429 again, rethrows instead of
                            // redirecting.
                            if (!pbixEmbedTrialInvalidateHashOnce && res != null && res.StatusCode == (HttpStatusCode)429) // 429
                            {
                                W.Kernel.OutputDebugString("retrying PBIX upload (Server returned " + ex.Message + ")");
                                NameValueCollection qs = HttpUtility.ParseQueryString(Request.Url.Query);
                                qs["forced_invalid_pbix_hash_once"] = "1";

                                UriBuilder ubld = new UriBuilder(Request.Url);
                                string merged = qs.ToQueryString();
                                ubld.Query = merged;

                                Thread.Sleep(3 * 1000);
                                // Passing false keeps the response from being ended here; the
                                // return then skips the rest of Page_Load.
                                Response.Redirect(ubld.Uri.ToString(), false);
                                return;
                            }
                            // The rethrow reaches the catch just below, which turns a refresh
                            // failure into a page message so the report still embeds.
                            throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        errorMessageToDisplayInPage = C.ExceptionBase.GetMessage(true, ex, 5, true);
                        // Newlines become spaces so the debug output stays on one line.
                        W.Kernel.OutputDebugString(("$$$ SHOWPBIREPORT: exception while requesting a data refresh: " + errorMessageToDisplayInPage + "\n").Replace(System.Environment.NewLine, " ").Replace("\n", " "));
                    } 
                }


                // Either of the two query flags requests the mobile layout.
                bool tryForceMobile = q["__undoc_cndpbi_mobile"].ToBoolean(false, true) || q["__undoc_cndpbi_phone"].ToBoolean(false, true);
                TryForceMobile.Text = tryForceMobile.ToString();
                TryForceDesktop.Text = q["__undoc_cndpbi_desktop"].ToBoolean(false, true).ToString();
                IsMobileDevice.Text = Request.Browser.IsMobileDevice.ToString();
                // The token is written to the page as plain text for the client-side embed.
                AccessToken.Text = ((System.Security.SecureString)client.Authorization).ToNonSecureString();
                EmbedUrl.Text = report.EmbedUrl;
                ReportId.Text = report.Id;
                ReportWasUploaded.Text = wasUploaded.ToString();
                ErrorMessageToDisplayInPage.Text = errorMessageToDisplayInPage;
            }
            catch (Exception ex)
            {
                Exception translatedEx = null;
                // A Power BI exception is rethrown as is; for other exceptions BuildNewException
                // returns a rewritten WebException or null, and null rethrows the original with
                // its stack.
                if (ex is PBIWebException)
                {
                    // we already have a decent error message, so no need to rewrite it, simply throw it
                }
                else
                {
                    translatedEx = BuildNewException(ex);
                }
                if (translatedEx == null)
                {
                    throw;
                }
                throw translatedEx;
            }
        }

        private Mutex GetMutex(string key, bool lockNow = true)
        {
			// Slashes become underscores because a backslash in a Windows kernel object name is
			// read as a namespace separator.
			return C.Threading.MutexTools.GetPublicNamedMutex(key.Replace('/', '_').Replace('\\', '_'), true, lockNow);
        }
        

        private Exception BuildNewException(Exception ex)
        {
            // Null tells the caller to rethrow the original exception unchanged.
            if (ex is PBIWebException)
            {
                return null;
            }
            WebException wex;
            Exception exBase;
            string msg = ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 5, true);
            if (ex is WebException)
            {
                wex = ex as WebException;
                var status = wex.Status;
                var resp = wex.Response;

                if (resp != null)
                {
                    var h = resp.Headers;
                    if (h != null)
                    {
                        // Each response header is appended to the message as a "Name: value" line,
                        // e.g. "Retry-After: 30".
                        foreach (var key in h)
                        {
                            var val = h[(key as string)].ToString();
                            val = (key as string) + ": " + val + System.Environment.NewLine;
                            msg += val;
                        }
                    }
                }

                // Status and response are kept and only the message is extended with the headers;
                // the inner exception is the original's inner, not the original itself.
                exBase = new WebException(msg, ex.InnerException, status, resp);
            }
            else
            {
                exBase = null;
            }

            return exBase;
        }

        private bool FileHasChanged(string key, byte[] hash)
        {
            byte[] bytes;
            // A key never recorded counts as changed, so the first view after startup without a
            // saved entry uploads.
            if (!Map.TryGetValue(key, out bytes))
            {
                return true;
            }
            return !ByteArrayAreEquals(hash, bytes);
        }

        private byte[] Sha512(string s, bool wipe = false)
        {
            try
            {
                byte[] retVal;
                // The string is hashed as its UTF-16 bytes, matching the Unicode encoding used for
                // the MD5 name.
                using (MemoryStream fs = new MemoryStream(Encoding.Unicode.GetBytes(s)))
                {
                    using (SHA512Managed sha = new SHA512Managed()) //SHA512Managed is a IDisposable
                    {                    
                        retVal = sha.ComputeHash(fs);                        
                    }
                }
                return retVal;
            }
            finally
            {
                // Runs in finally, so the string is wiped even when hashing throws.
                if (wipe)
                {
                    s.Wipe();
                }
            }
        }
        
        private byte[] FileContentSha512(string filePath)
        {
            byte[] retVal;
            // FileShare.Read lets other readers open the PBIX while it is being hashed.
            using (FileStream fs = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (SHA512Managed sha = new SHA512Managed()) //SHA512Managed is a IDisposable
                {
                    retVal = sha.ComputeHash(fs);
                }
            }
            return retVal;
        }

        [System.Runtime.InteropServices.DllImport("msvcrt.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, long count);

        public static bool ByteArrayAreEquals(byte[] b1, byte[] b2)
        {
            // Lengths are compared first so memcmp never reads past the shorter array; two empty
            // arrays compare equal.
            return (b1.Length == b2.Length) && (memcmp(b1, b2, b1.Length) == 0);
        }
       

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        static extern int GetShortPathName(string pathName, System.Text.StringBuilder shortName, int cbShortName);

        /// <summary>
        /// Maps a report key to the content hash of the PBIX last uploaded for it.
        /// </summary>
        class MapUniqueIDPBIXFilePathToFileContentSHA512 : System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>
        {
            private string _filePath;

            private static object _lockObj = new object();
            private static MapUniqueIDPBIXFilePathToFileContentSHA512 _instance;
            public static MapUniqueIDPBIXFilePathToFileContentSHA512 GetInstance()
            {
                try
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // The file path comes from settings; when no file exists there, the
                            // map starts empty.
                            string filePath = new S.Settings().GetProperty("zalviro.webportal.pbi.reports.map.filepath");
                            if (File.Exists(filePath))
                            {   
                                V.SerializableDictionary<string, byte[]> deserDict;

                                X.XmlSerializer serializer = new X.XmlSerializer(typeof(V.SerializableDictionary<string, byte[]>));
                                using (TextReader reader = new StreamReader(filePath))
                                {
                                    deserDict = (V.SerializableDictionary<string, byte[]>)serializer.Deserialize(reader);
                                }
                                
                                // Entries are copied one by one from the deserialized dictionary
                                // into the concurrent map.
                                var items = deserDict.ToArray();
                                _instance = new MapUniqueIDPBIXFilePathToFileContentSHA512();
                                foreach (var kv in items) {
                                    _instance[kv.Key] = kv.Value;
                                }
                                
                                deserDict.Clear();
                            }
                            else
                            {
                                _instance = new MapUniqueIDPBIXFilePathToFileContentSHA512();
                            }
                            // The path is kept so the finalizer can write the map back to the same
                            // file.
                            _instance._filePath = filePath;
                        }
                        return _instance;
                    }
                }
                catch (Exception)
                {
                    throw;  
                }
            }

            internal MapUniqueIDPBIXFilePathToFileContentSHA512()
                :base()
            {

            }

            /// <summary>
            /// Writes all entries as XML to the stored path when the instance is finalized; any
            /// exception is swallowed so the finalizer never throws.
            /// </summary>
            ~MapUniqueIDPBIXFilePathToFileContentSHA512()
            {
                try
                {
                    var items = ToArray();
                    V.SerializableDictionary<string, byte[]> serializableDict = new V.SerializableDictionary<string, byte[]>();
                    foreach (var kv in items)
                    {
                        serializableDict[kv.Key] = kv.Value;
                    }

                    X.XmlSerializer serializer = new X.XmlSerializer(typeof(V.SerializableDictionary<string, byte[]>));
                    using (TextWriter writer = new StreamWriter(_filePath))
                    {
                        serializer.Serialize(writer, serializableDict);
                    }

                    serializableDict.Clear();
                }
                catch (Exception)
                {
                }

            }
        }
    }
}
