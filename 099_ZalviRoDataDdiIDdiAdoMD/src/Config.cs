/*
 * Holds the settings of one named configuration, kept as a section of an ini file: the connection
 * string, query options and authentication settings. ReadConfig fills the properties from that
 * section, using a default for each missing key, and records the section's stored timestamp.
 * WriteConfig writes the connection string, float flag, query mode and credentials back with a
 * fresh timestamp. MatchesSavedConfig compares the recorded timestamp with the one now in the
 * file, so a caller can tell whether the section was rewritten after it was read.
 */
using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.Misc;
using System;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD
{
    public class Config : ICloneable
    {
        /// <summary>
        /// Ini file that every instance opens; each named configuration is a section in it.
        /// </summary>
        internal const string INI = "ddiAdoMD.ini";
        private const string GeneralSection = "General";

        // Current Client Id for ZalviRo.Data.Ddi.IDdi.AdoMD
        private const string DefaultClientId = "YOUR_CLIENT_ID";

        private const string DefaultTenantId = "YOUR_TENANT_ID";

        /// <summary>
        /// Section name, set only by ReadConfig or Clone, and reused by MatchesSavedConfig to
        /// reread the stored timestamp.
        /// </summary>
        private string configurationName;

        public string ConfigurationName
        {
            get { return configurationName; }
        }

        /// <summary>
        /// DateTime.ToBinary value that the last WriteConfig stored; 0 when the section has none or
        /// its text does not parse.
        /// </summary>
        public long TimeStamp { get; set; }

        public string ConnectionString { get; set; }

        public bool TreatObjectDataAsFloat { get; set; }

        public bool EnableCatalog { get; set; }

        public bool EnableColumns { get; set; }

        public MdxQueryExecutionMode MdxQueryExecutionMode { get; set; }

        public bool TraceMDX { get; set; }

        public string ClientId { get; set; }

        public string TenantId { get; set; }

        public string ClientSecret { get; set; }

        public bool AlwaysUseFormForWAM { get; set; }

        public bool WebProxyEnabled { get; set; }

        public string WebProxy { get; set; }

        public bool AlwaysRetryWithTheClientSecret { get; set; }

        public bool DisableWebView2 { get; set; }

        public bool LetTheSystemManageAuthentication { get; set; }

        /// <summary>
        /// Leaves the config unread; only TreatObjectDataAsFloat gets a value, and it matches the
        /// default that ReadConfig uses when the key is absent.
        /// </summary>
        public Config()
        {
            TreatObjectDataAsFloat = true;
        }

        /// <summary>
        /// Rejects null before any ini access, then loads the named section.
        /// </summary>
        public Config(string configurationName)
        {
            if (configurationName == null)
            {
                throw new ArgumentNullException(nameof(configurationName));
            }
            ReadConfig(configurationName);
        }

        public void ReadConfig(string configurationName)
        {
            this.configurationName = configurationName;

            var ini = new ReadWriteConfigWithIni(INI);
            TimeStamp = GetLastTimeConfigChanged(ini, configurationName);

            ConnectionString = ini.GetProfileString(configurationName, "ConnectionString",
                "Provider=MSOLAP;Data Source=powerbi://api.powerbi.com/v1.0/myorg/ggo_workspace;Initial Catalog=join;");

            TreatObjectDataAsFloat = ini.GetProfileBoolean(configurationName, "TreatObjectasFloat", true);
            EnableCatalog = ini.GetProfileBoolean(configurationName, "EnableCatalog", true);
            EnableColumns = ini.GetProfileBoolean(configurationName, "EnableColumns", true);
            // The mode is stored as the enum member's name; when the key is missing, the name of
            // Default is used, and Converter turns the text back into the enum.
            MdxQueryExecutionMode = (MdxQueryExecutionMode)Converter.ChangeObjectType(typeof(MdxQueryExecutionMode), ini.GetProfileString(configurationName, "MdxQueryExecutionMode", MdxQueryExecutionMode.Default.ToString()));
            TraceMDX = ini.GetProfileBoolean(configurationName, "TraceMDX", false);

            TenantId = ini.GetProfileString(configurationName, "TenantId", string.Empty);
            ClientId = ini.GetProfileString(configurationName, "ClientId", string.Empty);
            ClientSecret = ini.GetCryptedProfileString(configurationName, "ClientSecret", string.Empty);
            AlwaysUseFormForWAM = ini.GetProfileBoolean(configurationName, "AlwaysUseFormForWAM", false);
            WebProxyEnabled = ini.GetProfileBoolean(configurationName, "WebProxyEnabled", false);
            // A missing key gives null here, while the other string settings fall back to an empty
            // string or a connection string.
            WebProxy = ini.GetProfileString(configurationName, "WebProxy", null);
            AlwaysRetryWithTheClientSecret = ini.GetProfileBoolean(configurationName, "AlwaysRetryWithTheClientSecret", false);
            DisableWebView2 = ini.GetProfileBoolean(configurationName, "DisableWebView2", false);
            LetTheSystemManageAuthentication = ini.GetProfileBoolean(configurationName, "LetTheSystemManageAuthentication ", false);
        }

        public void WriteConfig(string configurationName)
        {
            var ini = new ReadWriteConfigWithIni(INI);

            // Stamps the section with the local time as a long, which lets MatchesSavedConfig in
            // other instances see that the section changed.
            ini.WriteProfileString(configurationName, "TimeStamp", System.DateTime.Now.ToBinary().ToString());
            ini.WriteProfileString(configurationName, "ConnectionString", ConnectionString);
            // The boolean is stored as 1 or 0.
            ini.WriteProfileInt(configurationName, "TreatObjectasFloat", TreatObjectDataAsFloat ? 1 : 0);
            ini.WriteProfileString(configurationName, "MdxQueryExecutionMode", MdxQueryExecutionMode.ToString());

            ini.WriteProfileString(configurationName, "TenantId", TenantId);
            ini.WriteProfileString(configurationName, "ClientId", ClientId);
            ini.WriteCryptedProfileString(configurationName, "ClientSecret", ClientSecret);
        }

        /// <summary>
        /// Opens the ini again and compares; returns false once another write has stamped the
        /// section after this instance read it.
        /// </summary>
        public bool MatchesSavedConfig()
        {
            return TimeStamp == GetLastTimeConfigChanged(configurationName);
        }

        /// <summary>
        /// A missing key defaults to "0", and any text that is not a valid long also gives 0. An
        /// unsaved section and an unreadable one therefore both report 0.
        /// </summary>
        public static long GetLastTimeConfigChanged(IReadWriteConfig ini, string configurationName)
        {
            if (!long.TryParse(ini.GetProfileString(configurationName, "TimeStamp", "0"), out long result))
            {
                result = 0L;
            }
            return result;
        }

        /// <summary>
        /// Opens the shared ini file and delegates to the overload above.
        /// </summary>
        public static long GetLastTimeConfigChanged(string configurationName)
        {
            return GetLastTimeConfigChanged(new ReadWriteConfigWithIni(INI), configurationName);
        }

        /// <summary>
        /// Builds a new Config through the parameterless constructor and copies only the section
        /// name and connection string; the other properties keep that constructor's values.
        /// </summary>
        public object Clone()
        {
            return new Config
            {
                configurationName = configurationName,
                ConnectionString = ConnectionString,
            };
        }
    }
}
