/*
 * Loads and saves one configuration's BigQuery options as a section of ddibigquery.ini named after
 * the configuration. ReadConfig first runs the base read, then fills every property. Secrets are
 * stored encrypted; if only a clear-text "Clear<name>" entry exists, it is migrated to encrypted
 * form on read. Lists are stored as comma- or semicolon-separated strings. GuiEnabled is chosen by
 * matching the running executable against a list. The NetReportDb and Aliases entries fill the
 * alias-to-project map. WriteConfig saves only a subset of the properties. The Win32 helpers
 * return a process's full executable path.
 */
using ZalviRo.dordelix.Strings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Tools = ZalviRo.dordelix;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi
{
    /// <summary>
    /// Reads and writes the BigQuery driver settings of a configuration in ddibigquery.ini.
    /// </summary>
    public class Config : ZalviRo.Data.Ddi.IDdi.Config<ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni>, global::ZalviRo.DVWeb.Google.BigQuery.Interfaces.IDdiBQConfigHelper
    {
        /// <summary>
        /// Used when EnableGUIForProcesses is missing. The names are compared in lower case with
        /// the current executable's file name.
        /// </summary>
        private const string defaultGuiEnabledProcesses = "simplqry.exe,d7vision.exe,secure.exe,config.exe";

        #region fields -old

		public const string INI = "ddibigquery.ini";
        public const string GeneralSection = "General";
        /// <summary>
        /// Key under which the NetReportDb entry's value is stored in the alias map.
        /// </summary>
        public const string NetReportDbAlias = "NetReport";

        #endregion

        #region properties -old

        /// <summary>
        /// Read by ReadConfig but never written by WriteConfig.
        /// </summary>
        public bool DisplayCertificateTabInConfig { get; set; }

        /// <summary>
        /// holds the bigquery google project id to save all datasets and teables in.
        /// </summary>
        public string ProjectId { get; set; }

        public string CertificateFilePath { get; set; }

        public string DefaultEmail { get; set; }

        public SecureString DefaultPass { get; set; }

        public string ClientId { get; set; }

        public SecureString ClientSecret { get; set; }

        public bool DisableRefreshToken { get; set; }
        
        private List<string> guiEnabledProcesses = new List<string>();
        /// <summary>
        /// The getter returns the live list, while the setter copies the items into a new list, so
        /// later changes to the caller's list are not seen. A null value makes AddRange throw.
        /// </summary>
        public IList<string> GuiEnabledProcesses
        {
            get
            {
                return guiEnabledProcesses;
            }
            set
            {
                guiEnabledProcesses = new List<string>();
                guiEnabledProcesses.AddRange(value);
            }
        }

        public bool GuiEnabled { get; private set; }

        public bool UseCertificateIfPasswordProvided { get; private set; }

        public bool UseDefaultWebBrowserForGuiAuthorization { get; set; }

        private List<string> extraProjectsIds = new List<string>();

        /// <summary>
        /// The setter clears the field and then reads the property back, which creates a fresh list
        /// before the items are appended. The result is a copy, as with GuiEnabledProcesses.
        /// </summary>
        public IList<string> ExtraProjectsIds
        {
            get
            {
                if (extraProjectsIds == null)
                {
                    extraProjectsIds = new List<string>();
                }
                return extraProjectsIds;
            }
            set
            {
                extraProjectsIds = null;
                (ExtraProjectsIds as List<string>).AddRange(value);
            }
        }

		private MapAliasesToRealProjectID mapAliasesToRealProjectID;
        /// <summary>
        /// The setter clears the field, so the getter's lazy creation starts an empty map, and then
        /// copies every alias/project-id pair from value into it.
        /// </summary>
        public MapAliasesToRealProjectID MapAliasesToRealProjectID
        {
            get
            {
                if (mapAliasesToRealProjectID == null)
                {
                    mapAliasesToRealProjectID = new MapAliasesToRealProjectID();
                }
                return mapAliasesToRealProjectID;
            }
            set
            {
                mapAliasesToRealProjectID = null;
                foreach (var a in value.Aliases)
                {
                    MapAliasesToRealProjectID[a] = value[a];
                }
            }
        }

        public bool DisableConnectionCache { get; set; }

        public bool AlwaysGetTableDetails { get; set; }

        public bool UseUserAndPasswordAsProjectIdAndRefreshToken { get; set; }

        #endregion

        #region methods -ok

        public Config(): base()
        {
        }

        public Config(string configurationName) :
            base(configurationName)
        {
        }

        /// <summary>
        /// The base read runs first, then each key is read from the section named
        /// configurationName. GuiUseIE is inverted: the default 0 means
        /// UseDefaultWebBrowserForGuiAuthorization is true.
        /// UseUserAndPasswordAsProjectIdAndRefreshToken defaults to true.
        /// </summary>
        public override void ReadConfig(string configurationName)
        {
            base.ReadConfig(configurationName);

            var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(INI);

            this.DisplayCertificateTabInConfig = ini.GetProfileInt(configurationName, "DisplayCertificateTabInConfig", 0) != 0;
            this.ProjectId = ini.GetProfileString(configurationName, "ProjectId", string.Empty).Trim();
            this.AlwaysGetTableDetails = ini.GetProfileInt(configurationName, "AlwaysGetTableDetails", 0) != 0;
            UseUserAndPasswordAsProjectIdAndRefreshToken = ini.GetProfileInt(configurationName, "UseUserAndPasswordAsProjectIdAndRefreshToken", 1) != 0;
            this.UseDefaultWebBrowserForGuiAuthorization = ini.GetProfileInt(configurationName, "GuiUseIE", 0) == 0;
            this.CertificateFilePath = ini.GetProfileString(configurationName, "CertificateFilePath", string.Empty).Trim();
            this.DefaultEmail = ini.GetProfileString(configurationName, "DefaultEmail", string.Empty).Trim();
            // Reading a secret can also write to the ini, because a clear-text value is re-saved
            // encrypted.
            this.DefaultPass = this.readCryptedString(ini, configurationName, "DefaultPass", defaultClearTextValue: "");
            this.ClientId = ini.GetProfileString(configurationName, "ClientId", "YOUR_CLIENT_ID.apps.googleusercontent.com").Trim();
            this.ClientSecret = this.readCryptedString(ini, configurationName, "ClientSecret", defaultClearTextValue: "YOUR_CLIENT_SECRET");
            this.DisableRefreshToken = ini.GetProfileInt(configurationName, "DisableRefreshToken", 0) != 0;
            this.GuiEnabledProcesses = this.getList(ini, configurationName, "EnableGUIForProcesses", makeLower: true, defaultValue: defaultGuiEnabledProcesses);

            // Example: if the executable name is "SimplQry.exe", it becomes "simplqry.exe", which
            // is in the default list, so GuiEnabled is true. The match is exact on the whole name.
            var executableFileName = GetExecutableFileName().ToLower();
            this.GuiEnabled = GuiEnabledProcesses.Contains(executableFileName);

            // This is not read from the ini; it is always set to true.
            this.UseCertificateIfPasswordProvided = true;

            ExtraProjectsIds = GetExtraProjectIds(ini, configurationName);

            // The map is not reset here, so aliases from an earlier ReadConfig on this instance
            // remain. NetReportDb is applied before the Aliases entry is read.
            var v = ini.GetProfileString(configurationName, "NetReportDb", null);
            if (!string.IsNullOrEmpty(v))
            {
                MapAliasesToRealProjectID[NetReportDbAlias] = v;
            }

            readAliases(ini, configurationName);

            DisableConnectionCache = ini.GetProfileInt(configurationName, "DisableConnectionCache", 0) != 0;
        }



        /// <summary>
        /// The base write runs first. DisplayCertificateTabInConfig, DisableConnectionCache,
        /// NetReportDb and the aliases are not written. GuiUseIE is written inverted, to mirror
        /// ReadConfig.
        /// </summary>
        public override void WriteConfig(string configurationName)
        {
            base.WriteConfig(configurationName);

            var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(INI);

            ini.WriteProfileString(configurationName, "ProjectId", ProjectId);
            ini.WriteProfileInt(configurationName, "AlwaysGetTableDetails", AlwaysGetTableDetails ? 1 : 0);
            ini.WriteProfileInt(configurationName, "UseUserAndPasswordAsProjectIdAndRefreshToken", UseUserAndPasswordAsProjectIdAndRefreshToken ? 1 : 0);
            ini.WriteProfileInt(configurationName, "GuiUseIE", UseDefaultWebBrowserForGuiAuthorization ? 0 : 1);
            ini.WriteProfileString(configurationName, "CertificateFilePath", this.CertificateFilePath);
            ini.WriteProfileString(configurationName, "DefaultEmail", DefaultEmail);
            // A null or empty secret is written as an empty entry. On the next read an empty entry
            // falls back to "ClearDefaultPass".
            writeCryptedString(ini, configurationName, "DefaultPass", DefaultPass);
            ini.WriteProfileString(configurationName, "ClientId", ClientId);
            writeCryptedString(ini, configurationName, "ClientSecret", ClientSecret);
            ini.WriteProfileInt(configurationName, "DisableRefreshToken", DisableRefreshToken);
            // Items are joined as they are, without trimming or filtering, unlike ExtraProjectsIds
            // below.
            ini.WriteProfileString(configurationName, "EnableGUIForProcesses", getCommaSeparatedString(guiEnabledProcesses));
            this.writeList(ini, configurationName, "ExtraProjectsIds", this.ExtraProjectsIds);
            // Reads the list back so the in-memory copy matches what getList parses: trimmed and
            // lowercased.
            this.ExtraProjectsIds = GetExtraProjectIds(ini, configurationName);
        }

        protected override string getIniFileName()
        {
            return INI;
        }

        /// <summary>
        /// A non-empty encrypted entry is decrypted with getAdditionEntropy1's entropy. Otherwise
        /// "Clear"+entryName is read, falling back to defaultClearTextValue. An empty result gives
        /// null. A value that differs from the default is written back encrypted. Example:
        /// ClientSecret with neither entry present returns "YOUR_CLIENT_SECRET", and nothing is
        /// saved.
        /// </summary>
        private SecureString readCryptedString(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName, string entryName, string defaultClearTextValue = "")
        {
            SecureString result;

            var decryptedClearValue = ini.GetProfileString(configurationName, entryName, string.Empty).Trim();

            if (string.Empty == decryptedClearValue)
            {
                decryptedClearValue = ini.GetProfileString(configurationName, "Clear" + entryName, defaultClearTextValue).Trim();
                if (string.Empty == decryptedClearValue)
                {
                    result = null;
                }
                else
                {
                    // Any failure while writing back is ignored, so the secret is still returned.
                    try
                    {
                        if (defaultClearTextValue != decryptedClearValue) // don't save default passwords - security reason
                        {
                            this.writeCryptedString(ini, configurationName, entryName, decryptedClearValue);
                        }
                    }
                    catch (Exception)
                    {

                    }

                    result = decryptedClearValue.ToSecureString(true);
                }
            }
            else
            {
                decryptedClearValue = this.uncrypt(decryptedClearValue, getAdditionEntropy1());
                result = decryptedClearValue.ToSecureString(true);
            }

            return result;
        }

        /// <summary>
        /// Removes the clear-text entry after writing the encrypted one, so the two never coexist
        /// after a migration.
        /// </summary>
        private void writeCryptedString(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName, string entryName, string value)
        {
            ini.WriteProfileString(configurationName, entryName, this.crypt(value, getAdditionEntropy1()));

            ini.RemoveEntry(configurationName, "Clear" + entryName);
        }

        /// <summary>
        /// Unlike the string overload, this does not remove the "Clear" entry. The finally block
        /// wipes the temporary clear string on the early return and on exceptions too.
        /// </summary>
        private void writeCryptedString(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName, string entryName, SecureString value)
        {
            var clearString = value?.ToNonSecureString();

            try
            {
                if (string.IsNullOrEmpty(clearString))
                {
                    ini.WriteProfileString(configurationName, entryName, string.Empty);
                    return;
                }

                ini.WriteProfileString(configurationName, entryName, this.crypt(clearString, this.getAdditionEntropy1()));
            }
            finally
            {
                clearString?.Wipe();
            }
        }

        /// <summary>
        /// Each item is turned from null into empty, then trimmed, then skipped if empty, then
        /// deduplicated if asked, before it is joined with commas. Duplicates are checked after
        /// trimming and are case-sensitive. Example: [" a", null, "a"] gives "a,a", or "a" with
        /// distinct set.
        /// </summary>
        private void writeList(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName, string entryName, IList<string> data, bool distinct = false, bool makeLower = false, bool trim = true, bool skipEmpty = true)
        {
            var distinctHash = new HashSet<string>();
            var sb = new StringBuilder();
            var first = true;

            foreach (var item in data)
            {
                var item1 = item ?? string.Empty;
                if (trim)
                {
                    item1 = item1.Trim();
                }

                if (item1 == string.Empty && skipEmpty)
                {
                    continue;
                }

                if (distinct)
                {
                    if (distinctHash.Contains(item1))
                    {
                        continue;
                    }
                    else
                    {
                        distinctHash.Add(item1);
                    }
                }

                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(",");
                }

                sb.Append(item1);
            }

            ini.WriteProfileString(configurationName, entryName, sb.ToString());
        }

        /// <summary>
        /// defaultValue is passed as GetProfileString's fallback, so a missing entry is parsed the
        /// same way. Example: "Foo; bar,,baz " with makeLower gives ["foo","bar","baz"].
        /// </summary>
        private IList<string> getList(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName, string entryName, bool makeLower = false, string defaultValue = "")
        {
            var splitted = ini.GetProfileString(configurationName, entryName, defaultValue).Trim().Split(';', ',');
            var result = new List<string>();

            foreach (var item in splitted)
            {
                var item1 = item.Trim();
                if (item1 != string.Empty)
                {
                    if (makeLower)
                    {
                        item1 = item1.ToLower();
                    }

                    var item2 = item1.Trim();

                    if (item2 != string.Empty)
                    {
                        result.Add(item2);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With no ExtraProjectsIds entry, the default four public project ids are used, already
        /// lowercased.
        /// </summary>
        IList<string> GetExtraProjectIds(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName)
        {
            return this.getList(ini, configurationName, "ExtraProjectsIds", makeLower: true, defaultValue: "bigquery-public-data, eaftc-free, httparchive, publicdata");
        }

        /// <summary>
        /// A null list gives an empty string; otherwise the items are joined with commas.
        /// </summary>
        private string getCommaSeparatedString(IList<string> lst)
        {
            if (lst == null)
            {
                return string.Empty;
            }

            var first = true;
            var sb = new StringBuilder();

            foreach (var item in lst)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(",");
                }

                sb.Append(item);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Items come from getList, which splits on ',' and ';', so an alias pair cannot contain
        /// either character. Each item is split on '='. The alias keeps its case, while the project
        /// id is lowercased, and parts after a second '=' are ignored. Example: "Prod=My-Proj;x"
        /// maps Prod to my-proj and skips "x".
        /// </summary>
        void readAliases(ZalviRo.Data.Ddi.Common.IReadWriteConfig ini, string configurationName)
        {
            var aliases = getList(ini, configurationName, "Aliases", false, "");

            foreach (var alias in aliases)
            {
                var splitted = alias.Split('=');
                if (splitted.Length < 2)
                {
                    continue;
                }

                var aliasTrimmed = splitted[0].Trim();
                if (aliasTrimmed == string.Empty)
                {
                    continue;
                }

                var projectId = splitted[1].Trim().ToLower();
                if (projectId == string.Empty)
                {
                    continue;
                }

                MapAliasesToRealProjectID[aliasTrimmed] = projectId;
            }
        }

        #endregion

        #region windows utils

        /// <summary>
        /// Gets the executable file name of the current process
        /// </summary>
        internal static string GetExecutableFileName()
        {
            return ZalviRo.Core.Diagnostics.Process.GetCurrentProcessExecutableFileName();
        }

        /// <summary>
        /// Gets the full path to the executable file
        /// </summary>
        private static string GetExecutablePath(Process Process)
        {
            if (Environment.OSVersion.Version.Major < 6)
            {
                return Process.MainModule.FileName;
            }
            return GetExecutablePathAboveVista(Process.Id);
        }

        private enum ProcessAccessFlags : int
        {
            /// <summary>
            /// This access right allows the image-name query with fewer privileges than full query
            /// access.
            /// </summary>
            PROCESS_QUERY_LIMITED_INFORMATION = (0x00001000)
        }

        [DllImport("kernel32.dll")]
        static extern bool QueryFullProcessImageName(
            [In] IntPtr hprocess,
            [In] int dwFlags,
            [Out] System.Text.StringBuilder lpExeName,
            out int size);

        [DllImport("kernel32.dll")]
        static extern IntPtr OpenProcess(
        ProcessAccessFlags dwDesiredAccess,
        [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle,
        int dwProcessId
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool CloseHandle(IntPtr hHandle);



        /// <summary>
        /// Gets the full path to the executable file of the process
        /// </summary>
        private static string GetExecutablePathAboveVista(int ProcessId)
        {
            // size goes in as the buffer capacity of 1024 characters and comes back as the written
            // length. The handle is closed in finally on both paths. An open or query failure ends
            // in Win32Exception.
            var buffer = new StringBuilder(1024);
            var hprocess = OpenProcess(ProcessAccessFlags.PROCESS_QUERY_LIMITED_INFORMATION, false, ProcessId);

            if (hprocess != IntPtr.Zero)
            {
                try
                {
                    int size = buffer.Capacity;
                    if (QueryFullProcessImageName(hprocess, 0, buffer, out size))
                    {
                        return buffer.ToString();
                    }
                }
                finally
                {
                    CloseHandle(hprocess);
                }
            }

            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

		/// <summary>
		/// Rereads the whole configuration for dsn, replacing every property on this instance, then
		/// returns ClientId and hands back ClientSecret through the out parameter.
		/// </summary>
		public string GetClientIdAndPassword(string dsn, out SecureString clientSecret)
        {
            this.ReadConfig(dsn);
            clientSecret = this.ClientSecret;
            return this.ClientId;
        }

		#endregion
    }
}
