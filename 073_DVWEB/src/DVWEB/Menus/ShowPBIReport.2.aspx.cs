/*
 * Shows a Power BI report for a PBIX file chosen from a user's menu. The page resolves the menu
 * item from the query string, logs the access and gets a Power BI access token for the user. It
 * derives a stable report name from the tenant and the file path. It uploads the file when the
 * service has no such report, or when the file's SHA-512 differs from the one recorded in a
 * process-wide map, then looks the report up and may request a dataset refresh. Uploads of the
 * same report are serialized through a named system mutex, and the token, embed URL and report id
 * end up in page literals for client script.
 */
namespace DVWEB.Menus
{
    using ZalviRo.MS.PowerBI.Api.Rest;
    using DVBLL;

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    using ZalviRo.Configuration.Common;
    using ZalviRo.Core;
    using ZalviRo.Core.Collections.Generic;
    using ZalviRo.Core.Objects;
    using ZalviRo.Core.Strings;
    using ZalviRo.Core.Threading;
    using ZalviRo.Core.Win32;

    using Newtonsoft.Json;

    using System.Xml.Serialization;

using ControlDV = Zalviro.Web.UI.Controls.ImpStyleSheet;

    public partial class ShowPBIReport : Page
    {
        /// <summary>
        /// Separator placed between the tenant id, an earlier hash and the local path when
        /// Page_Load builds the strings it hashes into a report identity.
        /// </summary>
        private const char Utf16PrivateUserAreaFirstChar = '\uE000';
        private const char Utf16PrivateUserAreaLastChar = '\uF8FF';

        /// <summary>
        /// Each access returns the same lazily created singleton, which maps a report key to the
        /// SHA-512 of the file content last shown for it; all requests in the process share it.
        /// </summary>
        private static MapUniqueIDPBIXFilePathToFileContentSHA512 Map
        {
            get
            {
                return MapUniqueIDPBIXFilePathToFileContentSHA512.GetInstance();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        string errorMessage = null;
        DVMenu DVMenu = null;
        DVMenuSharedFolderItem sharedFolderItem = null;
        DVMenuItem mnuItem = null;
        DVFileItem fileItem = null;
        DVFileItem prevFileItem = null;
        DVMenuItem prevMenuItem = null;

        DVUser User = DVWEB.DWState.DVUser;
        string url_user = DVSecurity.BuildDVUser(User.AuthMode, User.User);
        string url_password = DVSecurity.BuildDVPassword(User.AuthMode, DVWEB.DWCookie.PWD);
        bool errorFound = false;
        // GetMenuItem fills the ref arguments from the menu, item and file ids in the query
        // string; only fileItem and sharedFolderItem are used afterwards.
        DWDisplay.GetMenuItem(User, User.DVMenus, this.MenuID, this.MenuItemID, this.FileItemID, this.FileItemType, this.MenuItemType, this.MenuItemName, errorFound, ref DVMenu, ref sharedFolderItem, ref mnuItem, ref fileItem, ref prevFileItem, ref prevMenuItem);

        // A missing file item ends the request with an exception before any access is logged or
        // any call to Power BI is made.
        if (fileItem != null)
        {
            var info = new DVLeoItemAccessParam
                            {
                                Time = DateTime.Now,
                                User = DVWEB.DWState.DVUser.User,
                                IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                                CnxID = DVWEB.DWState.LeoCnxID,
                                MenuID = this.MenuID,
                                MenuItemID = this.MenuItemID,
                                MenuItemPath = fileItem.ItemPath,
                                MenuItemName = fileItem.DisplayName,
                                MenuItemType = "PBIX",
                                Url = Context.Request.Url.OriginalString
                            };
            DVLeo.SendLeoMenuItemAccess(info);
        }
        else
        {
            throw new Exception("The file is not valid!");
        }

        // Absolute path of the PBIX on the shared folder; it feeds both the report identity and
        // the content hash.
        string localPbixPath = sharedFolderItem.GetFullFilePath(fileItem.RelPath, true);
        try
        {
            string MSTenantId;
            IPowerBIRestClient2 RestClient = new PowerBIRestClient();
            string dataSource = DVBLL.PowerBI.Helper.GetDataSourceToUseForPowerBIReportsSupport(url_user);
            // Besides the token, this call yields the tenant id, which becomes part of the report
            // key, so the same file path under two tenants gives two different reports.
            RestClient.Authorization = DVMiscTools.GetPowerBIAccessToken(dataSource, url_user, url_password, out MSTenantId);
            RestClient.TenantId = MSTenantId;
            byte[] fileHash = null;
            string sharepointUniqueIDPath = null;
            string uniqueReportPath = null;
            // Report identity is built in two rounds: SHA-512 over tenant + separator + path (the
            // input string is wiped after hashing), printed by BitConverter as 64 hyphen-separated
            // hex pairs, then joined with the path again and hashed once more; the result,
            // uniqueReportPath, keys both the map and the mutex.
            string fileSharepointUniqueIDPath = RestClient.TenantId + Utf16PrivateUserAreaFirstChar + localPbixPath;
            Kernel.OutputDebugString("$$$ SHOWPBIREPORT: Building hash for [" + fileSharepointUniqueIDPath  + "] and [" + localPbixPath + "] to MS Cloud\n");
            fileHash = Sha512(fileSharepointUniqueIDPath, true);
            sharepointUniqueIDPath = BitConverter.ToString(fileHash);
            uniqueReportPath = sharepointUniqueIDPath + Utf16PrivateUserAreaFirstChar + localPbixPath;
            uniqueReportPath = BitConverter.ToString(Sha512(uniqueReportPath, false));

            string reportName;
            using (var md5 = MD5.Create())
            {
                // MD5 gives 16 bytes, exactly what the Guid constructor takes, and "N" prints them
                // as 32 hex digits without hyphens; for example, Sales.pbix becomes Sales_
                // followed by 32 hex digits, the same every time for the same tenant and path.
                reportName = Path.GetFileNameWithoutExtension(localPbixPath) + "_" + new Guid(md5.ComputeHash(Encoding.Unicode.GetBytes(uniqueReportPath))).ToString("N");
            }
            // Current content hash of the file; it is compared with the map entry and, once the
            // report is found, stored as the new entry.
            fileHash = FileContentSha512(localPbixPath);
            var needToReupload = false;
            // A report missing from the service always forces an upload; an existing one is
            // re-uploaded only if the map has no entry or its hash differs from the file's.
            IPBIReport report = RestClient.LookupReport(reportName, null);
            if (report == null)
            {
                needToReupload = true;
            }
            else
            {
                needToReupload = FileHasChanged(uniqueReportPath, fileHash);
            }
            if (needToReupload)
            {
                // Clearing report makes the loop below fetch the newly uploaded report instead of
                // keeping the old object.
                report = null;
                // The mutex is named after uniqueReportPath and taken on creation, so two requests
                // for the same report upload one after the other while different reports can
                // upload at once; "CreateOrOverwrite" replaces a report of the same name.
                using (var mutex = GetMutex(uniqueReportPath, true))
                {
                    try
                    {
                        RestClient.UploadPBIX(localPbixPath, reportName, "CreateOrOverwrite", null);
                        Kernel.OutputDebugString("$$$ SHOWPBIREPORT: sending [" + localPbixPath + "] as [" + reportName + "] to MS Cloud\n");
                    }
                    finally
                    {
                        mutex.ReleaseMutex(); // MUTEX REQUEST LOCK - Guarantee that we will be the only one [re]uploading an PBIX.
                    }
                }
            }
            if (needToReupload)
            {
                // Leaves one second between the upload and the first lookup of the new report.
                Thread.Sleep(1000);
            }
            // At most five lookups with no wait between them: --ntry goes 4, 3, 2, 1, 0 and the
            // loop ends after the fifth try; a report already in hand breaks at once without a
            // call.
            int ntry = 5;
            do
            {
                if (report == null)
                {
                    report = RestClient.LookupReport(reportName, null);
                }
                if (report != null)
                {
                    break;
                }
            } while (--ntry > 0);

            if (report == null)
            {
                throw new Exception("The [" + reportName + "] (" + localPbixPath + ") is not yet available in Power BI Web. Please try again.");
            }

            // The hash is recorded only after the report is confirmed, so a failed upload or
            // lookup leaves the old entry and the next request compares against it again.
            Map[uniqueReportPath] = fileHash;

            NameValueCollection queryStrings = Request.QueryString;
            // __cndpbi_refresh lets a caller ask for a refresh of an unchanged report; a fresh
            // upload always asks for one.
            bool refreshData = queryStrings["__cndpbi_refresh"].ToBoolean(false, true);
            if (needToReupload || refreshData)
            {
                if (!string.IsNullOrWhiteSpace(report.DatasetId))
                {
                    // A failed refresh does not fail the page: its message goes to the debug log
                    // with newlines turned into spaces, and is shown through
                    // ErrorMessageToDisplayInPage.
                    try
                    {
                        RestClient.RefreshDataset(report.DatasetId, null);
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ExceptionBase.GetMessage(true, ex, 5, true);
                        Kernel.OutputDebugString(("$$$ SHOWPBIREPORT: exception while requesting a data refresh: " + errorMessage + "\n").Replace(Environment.NewLine, " ").Replace("\n", " "));
                    }
                }
            }

            // Make report responsive
            bool isMobile = queryStrings["__undoc_cndpbi_mobile"].ToBoolean(false, true) || queryStrings["__undoc_cndpbi_phone"].ToBoolean(false, true);

            // Print all report information in page so client code can deal with it (reuse in other page)
            TryForceMobile.Text = isMobile.ToString();
            TryForceDesktop.Text = queryStrings["__undoc_cndpbi_desktop"].ToBoolean(false, true).ToString();
            IsMobileDevice.Text = Request.Browser.IsMobileDevice.ToString();
            // The token is written in plain form into the page so the client can embed the report.
            AccessToken.Text = RestClient.Authorization.ToNonSecureString();
            EmbedUrl.Text = report.EmbedUrl;
            ReportId.Text = report.Id;
            ReportWasUploaded.Text = needToReupload.ToString();
            ErrorMessageToDisplayInPage.Text = errorMessage;
        }
        catch (Exception ex)
        {
            // A null result means the exception should propagate unchanged, and throw; keeps its
            // stack trace; otherwise the enriched WebException is thrown in its place.
            Exception newException = BuildNewException(ex);
            if (newException == null)
            {
                throw;
            }
            throw newException;
        }
        }

        /// <summary>
        /// Both slash kinds are replaced because Windows treats a backslash in a kernel object name
        /// as a namespace separator; the caller disposes the returned mutex and, when lockNow is
        /// true, must release it.
        /// </summary>
        private Mutex GetMutex(string key, bool lockNow = true)
        {
            string keyName = key.Replace('/', '_').Replace('\\', '_');
            Mutex global_ShellExec_MutexDoRemoteCall = MutexTools.GetPublicNamedMutex(keyName, useGlobalPrefix: true, lockNow: lockNow);
            return global_ShellExec_MutexDoRemoteCall;
        }
        
        /// <summary>
        /// PBIWebException and any type other than WebException give null, telling the caller to
        /// rethrow the original. For a WebException, the message gains one "name: value" line per
        /// response header, and a new WebException with the same status and response is returned;
        /// it takes the original's inner exception, not the original itself.
        /// </summary>
        private Exception BuildNewException(Exception ex)
        {
            if (ex is PBIWebException)
            {
                return null;
            }
            var message = ExceptionBase.GetMessage(true, ex, 5, true);
            if(ex is WebException)
            {
                var webEx = ex as WebException;
                var status = webEx.Status;
                var resp = webEx.Response;
                if (resp != null)
                {
                    var headers = resp.Headers;
                    if (headers != null)
                    {
                        foreach(string key in headers)
                        {
                            var val = headers[key].ToString();
                            var line = "" + key + ": " + val + Environment.NewLine;
                            message += line;
                        }
                    }
                }
                return new WebException(message, ex.InnerException, status, resp);
            }
            return null;
        }

        /// <summary>
        /// A key absent from the map, such as a report not yet recorded since the map was loaded,
        /// counts as changed and leads to a re-upload.
        /// </summary>
        private bool FileHasChanged(string key, byte[] hash)
        {
            byte [] currentPBIXFileContentsHash;
            if(!Map.TryGetValue(key, out currentPBIXFileContentsHash))
                return true;
            return !ByteArrayAreEquals(hash, currentPBIXFileContentsHash);
        }

         /// <summary>
         /// Hashes the UTF-16 bytes of s; with wipe true, Wipe is called on s in finally, so it
         /// runs even if hashing throws.
         /// </summary>
         private byte[] Sha512(string s, bool wipe = false)
         {
            try
            {
                byte[] bytes;
                bytes = Encoding.Unicode.GetBytes(s);
                    using (var sha512Stream = new MemoryStream(bytes))
                    using (var managed = new SHA512Managed())
                        return managed.ComputeHash(sha512Stream);
            }
            finally
            {
                if (wipe)
                {
                   s.Wipe(default(WipeBehavior));
                }
            }
         }

         /// <summary>
         /// Streams the file through SHA-512 without reading it all into memory; FileShare.Read
         /// lets other readers open it meanwhile, but the open fails while another handle has it
         /// open for writing.
         /// </summary>
         private byte[] FileContentSha512(string filePath)
         {
             using (var filestream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
             using (var managed = new SHA512Managed())
                 return managed.ComputeHash(filestream);
         }

        [DllImport("msvcrt.dll", EntryPoint = "memcmp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, long count);

        [DllImport("kernel32.dll", EntryPoint = "GetShortPathNameW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetShortPathName(string pathName, StringBuilder shortName, int cbShortName);

        /// <summary>
        /// The length check runs first and &amp;&amp; short-circuits, so memcmp only runs on equal
        /// lengths and never reads past either array; neither array may be null.
        /// </summary>
        public static bool ByteArrayAreEquals(byte[] b1, byte[] b2)
        {
            return b1.Length == b2.Length && memcmp(b1, b2, b1.Length) == 0;
        }

        /// <summary>
        /// This and the following properties read the query string through DVQS on every access and
        /// cache nothing.
        /// </summary>
        protected string MenuID
        {
            get
            {
                string menuAlias = DVQS.GetMenuAlias(Request.QueryString);
                return menuAlias;
            }
        }

        protected string MenuItemID
        {
            get
            {
                string menuItemId = DVQS.GetMenuItemId(Request.QueryString);
                return menuItemId;
            }
        }

        protected string MenuItemType
        {
            get
            {
                string itemType = DVQS.GetItemType(Request.QueryString);
                return itemType;
            }
        }

        protected string MenuItemName
        {
            get
            {
                string itemName = DVQS.GetItemName(Request.QueryString);
                return itemName;
            }
        }

        protected string FileItemID
        {
            get
            {
                string relativePath = DVQS.GetRelativePath(Request.QueryString);
                return relativePath;
            }
        }

        protected string FileItemType
        {
            get
            {
                string type = DVQS.GetType(Request.QueryString);
                return type;
            }
        }

        /// <summary>
        /// Process-wide concurrent map from report key to PBIX content hash; it is loaded on first
        /// use from an XML file named by a setting, and the finalizer writes it back to that file.
        /// </summary>
        private class MapUniqueIDPBIXFilePathToFileContentSHA512 : ConcurrentDictionary<String, byte[]>
        {
            private string _filePath;

            private static object _lockObj = new object();

            private static MapUniqueIDPBIXFilePathToFileContentSHA512 _instance;
            public static MapUniqueIDPBIXFilePathToFileContentSHA512 GetInstance()
            {
                // The lock makes concurrent first calls create and load only one instance.
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        ISettingProperty setting = new Settings();
                        string filePath = setting.GetProperty("zalviro.webportal.pbi.reports.map.filepath");
                        if (File.Exists(filePath))
                        {
                            XmlSerializer mySerializer = new XmlSerializer(typeof(SerializableDictionary<string,byte[]>));
                            SerializableDictionary<String, byte[]> mapUniqueIDPBIXFilePathToFileContentSHA512;
                            using (StreamReader myReader = new StreamReader(filePath))
                            {
                                mapUniqueIDPBIXFilePathToFileContentSHA512 = (SerializableDictionary<String, byte[]>)mySerializer.Deserialize(myReader);
                            }
                            // Entries are copied from the deserialized dictionary into the
                            // concurrent one, then the temporary dictionary is cleared.
                            var arr = mapUniqueIDPBIXFilePathToFileContentSHA512.ToArray();
                            _instance = new MapUniqueIDPBIXFilePathToFileContentSHA512();
                            foreach (var kvp in arr)
                            {
                                _instance[kvp.Key] = kvp.Value;
                            }
                            mapUniqueIDPBIXFilePathToFileContentSHA512.Clear();
                        }
                        else
                        {
                            _instance = new MapUniqueIDPBIXFilePathToFileContentSHA512();
                        }
                        // The path is kept even when the file did not exist, so the finalizer
                        // creates the file there.
                        _instance._filePath = filePath;
                    }
                    return _instance;
                }
            }

            internal MapUniqueIDPBIXFilePathToFileContentSHA512() : base() { }

            /// <summary>
            /// Takes a snapshot of the entries with ToArray, copies them into a
            /// SerializableDictionary and overwrites the file; any error is swallowed.
            /// </summary>
            ~MapUniqueIDPBIXFilePathToFileContentSHA512()
            {
                        try
                        {
                                var arr = this.ToArray();

                                // Make it serializable where the Key\Value tuple can be saved as items

                                SerializableDictionary<String, byte[]> serializableDictionaryContainsUniqueIDPBIXFilePathToFileContentSHA512 = new SerializableDictionary<String, byte[]>();
                                foreach (var kvp in arr)
                                {
                                    serializableDictionaryContainsUniqueIDPBIXFilePathToFileContentSHA512[kvp.Key] = kvp.Value;
                                }
                                XmlSerializer mySerializer = new XmlSerializer(typeof(SerializableDictionary<String, byte[]>));
                                {
                                    using (StreamWriter myWriter = new StreamWriter(_filePath))
                                    {
                                            mySerializer.Serialize(myWriter, serializableDictionaryContainsUniqueIDPBIXFilePathToFileContentSHA512);
                                    }
                                    serializableDictionaryContainsUniqueIDPBIXFilePathToFileContentSHA512.Clear();
                                }

                        }
                        catch (Exception)
                        {	// cannot save it, don't stop the app quitting !
                        }
            }
    }
}
}
