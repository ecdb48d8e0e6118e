/*
 * Loads one named configuration section from an INI file into public settings, writes part of it
 * back, and deep-copies it. ReadConfig opens the INI, reads each key with a default for when it is
 * absent, and fills nested objects that parse their own keys. A few keys are looked up first in a
 * shared General section. WriteConfig stores a fresh timestamp, which MatchesSavedConfig later
 * compares with the value read, to tell whether the saved section has changed since loading.
 * Credential strings are protected on write and unprotected on read, each with its own byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.dordelix.Misc;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
    /// <summary>
    /// Holds the settings of one named section; call ReadConfig, directly or through the string
    /// constructor, before WriteConfig or Clone, because both use the nested objects that
    /// ReadConfig creates.
    /// </summary>
    public class Config : ICloneable
    {
        /// <summary>
        /// Every read or write opens a new ReadWriteConfigWithIni on this file name, so nothing
        /// from the file is cached between calls.
        /// </summary>
        private const string INI = "ddiWebServices.ini";
        /// <summary>
        /// Shared section checked before the per-configuration section for SqlServerInstance and
        /// SqlServerDDI; a non-empty value here wins.
        /// </summary>
        private const string GeneralSection = "General";

        /// <summary>
        /// Set by ReadConfig and copied by Clone; MatchesSavedConfig uses it to find the section to
        /// compare, and the parameterless constructor leaves it null.
        /// </summary>
        private string configurationName;
        private ZalviRo.Web.Services.Client.CredentialsTypeEnum credentialsType;

        /// <summary>
        /// GenTimestamp vary each time ddiWebServices.ini is saved
        /// </summary>
        public UInt64 TimeStamp { get; set; }

        /// <summary>
        /// Loaded and written by the nested type itself, with "User" or "Password" as the third
        /// argument to tell the two apart within the same section.
        /// </summary>
        public LoginParameterAutoUpdateInfo UserParameterAutoUpdateInfos, PasswordParameterAutoUpdateInfos;

        /// <summary>
        /// Need to keep temp tables after SQL execution. DON'T use it : ddi lib don't automatically erase temp table !
        /// </summary>
        public bool KeepTempTables = false;

        /// <summary>
        /// Try to keep initial name in temp table (even reserved name such as number, select, from, ...)
        /// </summary>
        public bool TryKeepInitialNamesInTempTables;

        /// <summary>
        /// Caching technics to use for each service call
        /// </summary>
        public OneServiceCachingPolicies CachingPolicies;

        /// <summary>
        /// WebService Communication timeout
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// SOAP trace file name
        /// </summary>
        public string SoapTraceFile { get; set; }

        /// <summary>
        /// Determine is the use of the Mass insert provided by .NET must be used
        /// </summary>
        public bool DontUseBulkCopy { get; set; }

        /// <summary>
        /// SQl server instance used to create temp tables. Local sql could be "(local)\SQLEXPRESS".
        /// BEWARE : if not empty, ignore SqlServerDDIIsConfigSpecific
        /// </summary>
        public string SqlServerInstance { get; set; }

        /// <summary>
        /// backup if SqlServerInstance is empty and if SqlServerDDIIsConfigSpecific is true
        /// SqlServerInstance is deprecated because of its wrong name ("instance" is not the right domain::)
        /// </summary>
        public bool SqlServerDDIIsConfigSpecific = false;

        /// <summary>
        /// indicate the name of the local sql server
        /// </summary>
        public string SqlServerDDI { get; set; }

        /// <summary>
        /// ReadConfig maps any negative stored value to 2 and keeps 0 or positive values, so -5
        /// becomes 2 while 0 stays 0.
        /// </summary>
        public int DefaultArraySize { get; set; }

        public DefaultArraySizeByMethod DefaultArraySizeByMethod { get; set; }

        public bool ShowAllParameterTables { get; set; }

        public bool ShowOutputTableAlways = false;

        public bool EnableArtificialFieldForArray = true;

        /// <summary>
        /// ID fields are hidden most of the time : visible when this parameter is true
        /// </summary>
        public bool ShowAllIdColumns = false;

        /// <summary>
        /// The initializer matches the read default, so a missing key and a fresh object both give
        /// 255.
        /// </summary>
        public int DefaultVarcharSize = 255;

        #region WebService credentials info
        /// <summary>
        /// URL of the webservice
        /// </summary>
        public string ServiceURL { get; set; }

        /// <summary>
        /// Windows user name used for Basic authentication
        /// </summary>
        public string WindowsUser { get; set; }

        /// <summary>
        /// Windows user password used for Basic authentication
        /// </summary>
        public string WindowsPass { get; set; }

        /// <summary>
        /// Windows user domain name used for Basic authentication
        /// </summary>
        public string WindowsDomain { get; set; }

        /// <summary>
        /// Type of Credential applied to Webservice client objects
        /// </summary>
        public ZalviRo.Web.Services.Client.CredentialsTypeEnum CredentialsType { get; set; }

        /// <summary>
        /// indicate if basic authentication must be used (NTLM could be the protocol when query without basic authentication)
        /// you may add the domaine name into the UserName with "\"
        /// /!\ may not work when you are inside the target domain
        /// </summary>
        public bool ForceBasicAuthentication { get; set; }

        #endregion

        public bool EnableSQL2005DataSetSupport { get; set; }
        public bool SapMode { get; set; }
        public string SapClientId { get; set; }
        public bool SapR3Mode { get; set; }
        public bool LieAboutSapModeInGetInfo { get; set; }
        public bool DisableTablesComment { get; set; }
        public bool DisableColumnsComment { get; set; }
        public bool RemoveTableInSapParameters { get; set; }
        public bool RemoveFieldsEndingWithSpecifiedInSapTables { get; set; }

        /// <summary>
        /// Both defaults are true here and read with default 1, so only an explicit 0 in the INI
        /// turns them off.
        /// </summary>
        public bool AutomaticEmptyArrays = true;
        public bool IgnoreErrorWhenCreatingEmptyArrays = true;

        public bool M3Mode { get; set; }

        public string LastM3WSHtmlPage { get; set; }

        public bool ShowSQL = false;

        /// <summary>
        /// limit the number of row per table while converting SAP data into local SQL Server table. 0 means no limit
        /// </summary>
        public int MaxRowsByTableInSQLServer = 0;

        /// <summary>
        /// Leaves the nested objects null, so Clone and WriteConfig fail with a
        /// NullReferenceException until they are assigned or ReadConfig runs.
        /// </summary>
        public Config()
        {

        }

        public Config(string configurationName)
        {
            // Rejects null before any INI access; an empty string is accepted and read as a
            // section name.
            if (configurationName == null)
                throw new ArgumentNullException("configurationName");

            ReadConfig(configurationName);
        }

        /// <summary>
        /// Every key has a default, so a missing section yields a fully populated object rather
        /// than an error.
        /// </summary>
        public void ReadConfig(string configurationName)
        {
            this.configurationName = configurationName;

            IReadWriteConfig iniRW = new ReadWriteConfigWithIni(INI);

            // Reads the stored timestamp through the same parse as MatchesSavedConfig, so the two
            // values can be compared directly.
            TimeStamp = GetLastTimeConfigChanged(iniRW, configurationName);
            SoapTraceFile = iniRW.GetProfileString(configurationName, "SoapTraceFile", string.Empty);
            // The INI key holds the positive sense: a missing key gives 1, so DontUseBulkCopy is
            // false, and only "BulkCopy=0" sets it to true.
            DontUseBulkCopy = iniRW.GetProfileInt(configurationName, "BulkCopy", 1) == 0;

            // The General value takes priority; the per-configuration key is read only when
            // General has no value, or an empty one.
            SqlServerInstance = iniRW.GetProfileString(GeneralSection, "SqlServerInstance", string.Empty);
            if (SqlServerInstance == string.Empty)
                SqlServerInstance = iniRW.GetProfileString(configurationName, "SqlServerInstance", "");

            ServiceURL = iniRW.GetProfileString(configurationName, "server", "");
            // An empty or missing "server" key falls back to a fixed built-in service URL.
            if ("" == ServiceURL)
                ServiceURL = "http://sap.example:8000/sap/bc/soap/wsdl11?sap-client=800&services=RFC_GROUP_SEARCH,RFC_FUNCTION_SEARCH";

            // The stored text is converted to the enum by the converter, with the Login member's
            // name as the default, so a missing key gives Login.
            CredentialsType = (ZalviRo.Web.Services.Client.CredentialsTypeEnum)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(ZalviRo.Web.Services.Client.CredentialsTypeEnum), iniRW.GetProfileString(configurationName, "CredentialsType", ZalviRo.Web.Services.Client.CredentialsTypeEnum.Login.ToString()));
            ForceBasicAuthentication = iniRW.GetProfileInt(configurationName, "ForceBasicAuthentication", 0) != 0;
            // Each credential uses its own byte array, and WriteConfig must protect it with that
            // same array for it to read back.
            WindowsUser = uncrypt(iniRW.GetProfileString(configurationName, "WindowsUser", ""), me);
            WindowsPass = uncrypt(iniRW.GetProfileString(configurationName, "WindowsPass", ""), me2);
            WindowsDomain = uncrypt(iniRW.GetProfileString(configurationName, "WindowsDomain", ""), me3);

            EnableSQL2005DataSetSupport = iniRW.GetProfileInt(configurationName, "SQL2005", 0) != 0;

            UserParameterAutoUpdateInfos = LoginParameterAutoUpdateInfo.CreateFromIni(iniRW, configurationName, "User");
            PasswordParameterAutoUpdateInfos = LoginParameterAutoUpdateInfo.CreateFromIni(iniRW, configurationName, "Password");

            KeepTempTables = iniRW.GetProfileInt(configurationName, "KeepTempTables", 0) != 0;
            TryKeepInitialNamesInTempTables = iniRW.GetProfileInt(configurationName, "TryKeepInitialNamesInTempTables", 0) != 0;

            CachingPolicies = new OneServiceCachingPolicies();
            CachingPolicies.UpdateFromIni(iniRW, configurationName);

            SapMode = iniRW.GetProfileInt(configurationName, "SapMode", 0) != 0;
            // SapMode and M3Mode are kept exclusive: when SapMode is on, the M3Mode key is not
            // read and M3Mode is forced to false.
            if (!SapMode) M3Mode = iniRW.GetProfileInt(configurationName, "M3Mode", 0) != 0; else M3Mode = false;
            LastM3WSHtmlPage = iniRW.GetProfileString(configurationName, "LastM3WSHtmlPage", string.Empty);
            SapClientId = iniRW.GetProfileString(configurationName, "SapClientId", "800");
            // Unlike most flags here, SapR3Mode, RemoveTableInSapParameters and
            // RemoveFieldsEndingWithSpecifiedInSapTables default to on when their key is missing.
            SapR3Mode = iniRW.GetProfileInt(configurationName, "SapR3Mode", 1) != 0;
            LieAboutSapModeInGetInfo = iniRW.GetProfileInt(configurationName, "LieAboutSapModeInGetInfo", 0) != 0;
            DisableTablesComment = iniRW.GetProfileInt(configurationName, "DisableTablesComment", 0) != 0;
            DisableColumnsComment = iniRW.GetProfileInt(configurationName, "DisableColumnsComment", 0) != 0;
            RemoveTableInSapParameters = iniRW.GetProfileInt(configurationName, "RemoveTableInSapParameters", 1) != 0;
            RemoveFieldsEndingWithSpecifiedInSapTables = iniRW.GetProfileInt(configurationName, "RemoveFieldsEndingWithSpecifiedInSapTables", 1) != 0;

            DefaultArraySize = iniRW.GetProfileInt(configurationName, "DefaultArraySize", 0);
            if (DefaultArraySize < 0)
                DefaultArraySize = 2;

            this.DefaultArraySizeByMethod = new DefaultArraySizeByMethod();
            this.DefaultArraySizeByMethod.UpdateFromIni(iniRW, configurationName);

            Timeout = iniRW.GetProfileInt(configurationName, "Timeout", 0);

            // A non-empty General value sets SqlServerDDIIsConfigSpecific to true; otherwise the
            // flag is false and the per-configuration key is read, defaulting to "Local SQL
            // Server".
            SqlServerDDI = iniRW.GetProfileString(GeneralSection, "SqlServerDDI", string.Empty);
            if (SqlServerDDI == string.Empty)
            {
                SqlServerDDIIsConfigSpecific = false;
                SqlServerDDI = iniRW.GetProfileString(configurationName, "SqlServerDDI", "Local SQL Server");
            }
            else
                SqlServerDDIIsConfigSpecific = true;

            ShowAllParameterTables = iniRW.GetProfileInt(configurationName, "ShowAllParameterTables", 0) != 0;
            ShowOutputTableAlways = iniRW.GetProfileInt(configurationName, "ShowOutputTableAlways", 0) != 0;
            EnableArtificialFieldForArray = iniRW.GetProfileInt(configurationName, "EnableArtificialFieldForArray", 1) != 0;
            ShowAllIdColumns = iniRW.GetProfileInt(configurationName, "ShowAllIdColumns", 0) != 0;
            DefaultVarcharSize = iniRW.GetProfileInt(configurationName, "DefaultVarcharSize", 255);

            AutomaticEmptyArrays = iniRW.GetProfileInt(configurationName, "AutomaticEmptyArrays", 1) != 0;
            IgnoreErrorWhenCreatingEmptyArrays = iniRW.GetProfileInt(configurationName, "IgnoreErrorWhenCreatingEmptyArrays", 1) != 0;
            ShowSQL = iniRW.GetProfileInt(configurationName, "ShowSQL", 0) != 0;
            MaxRowsByTableInSQLServer = iniRW.GetProfileInt(configurationName, "MaxRowsByTableInSQLServer", 0);
        }

        /// <summary>
        /// Writes into the given section, which may differ from the one read. It writes a new
        /// timestamp to the file but does not update this object's TimeStamp, so MatchesSavedConfig
        /// on this same object returns false afterwards until ReadConfig runs again.
        /// </summary>
        public void WriteConfig(string configurationName)
        {
            IReadWriteConfig iniRW = new ReadWriteConfigWithIni(INI);

            // ToBinary gives a signed long that may be negative; GetLastTimeConfigChanged parses
            // it back as long before casting, so the round trip stays consistent.
            iniRW.WriteProfileString(configurationName, "TimeStamp", DateTime.Now.ToBinary().ToString());
            iniRW.WriteProfileString(configurationName, "server", ServiceURL);
            iniRW.WriteProfileString(configurationName, "CredentialsType", CredentialsType.ToString());
            iniRW.WriteProfileInt(configurationName, "ForceBasicAuthentication", ForceBasicAuthentication);
            iniRW.WriteProfileString(configurationName, "WindowsUser", crypt(WindowsUser, me));
            iniRW.WriteProfileString(configurationName, "WindowsPass", crypt(WindowsPass, me2));
            // Null and empty credentials are written unprotected, and uncrypt passes strings
            // shorter than 3 characters through, so empty values round-trip as empty.
            iniRW.WriteProfileString(configurationName, "WindowsDomain", crypt(WindowsDomain, me3));

            iniRW.WriteProfileInt(configurationName, "SQL2005", EnableSQL2005DataSetSupport);

            UserParameterAutoUpdateInfos.WriteToIni(iniRW, configurationName, "User");
            PasswordParameterAutoUpdateInfos.WriteToIni(iniRW, configurationName, "Password");

            iniRW.WriteProfileInt(configurationName, "KeepTempTables", KeepTempTables);
            iniRW.WriteProfileInt(configurationName, "TryKeepInitialNamesInTempTables", TryKeepInitialNamesInTempTables);

            CachingPolicies.WriteToIni(iniRW, configurationName);

            iniRW.WriteProfileInt(configurationName, "SapMode", SapMode);
            iniRW.WriteProfileString(configurationName, "SapClientId", SapClientId);
            iniRW.WriteProfileInt(configurationName, "SapR3Mode", SapR3Mode);
            iniRW.WriteProfileInt(configurationName, "M3Mode", M3Mode);
            iniRW.WriteProfileString(configurationName, "LastM3WSHtmlPage", LastM3WSHtmlPage);

            iniRW.WriteProfileInt(configurationName, "DefaultArraySize", DefaultArraySize);
            this.DefaultArraySizeByMethod.WriteToIni(iniRW, configurationName);

            // SqlServerDDI goes to the per-configuration section only when
            // SqlServerDDIIsConfigSpecific is true, which ReadConfig sets when the value came from
            // General.
            if (SqlServerDDIIsConfigSpecific)
                iniRW.WriteProfileString(configurationName, "SqlServerDDI", SqlServerDDI);
        }

        /// <summary>
        /// Rereads the timestamp from the INI on every call and compares it with the value captured
        /// at load; any save after loading changes the stored value and makes this return false.
        /// </summary>
        public bool MatchesSavedConfig() { return TimeStamp == GetLastTimeConfigChanged(configurationName); }

        /// <summary>
        /// Treats a string as protected only when its third character is '-'. For example, "abc" or
        /// "" is returned unchanged, while "xy-..." is passed to Unprotect. Any exception during
        /// unprotecting yields an empty string instead of propagating.
        /// </summary>
        private static string uncrypt(string s, byte[] me)
        {
            try
            {
                if (s == null) return s;
                if (s.Length < 3) return s;
                if (s[2] == '-') return ZalviRo.dordelix.Cryptography.Helper.Unprotect(s, System.Security.Cryptography.DataProtectionScope.LocalMachine, me);
                return s;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Null and empty inputs are returned as they are; everything else is protected for the
        /// local machine with the field's own byte array.
        /// </summary>
        private static string crypt(string s, byte[] me)
        {
            if (s == null) return s;
            if (string.Empty == s) return s;
            return ZalviRo.dordelix.Cryptography.Helper.Protect(s, System.Security.Cryptography.DataProtectionScope.LocalMachine, me);
        }

        /// <summary>
        /// The three arrays are distinct per credential field; reading with a different array than
        /// the one used for writing does not recover the value, and uncrypt then returns "".
        /// </summary>
        private static byte[] me = new byte[5] { 1, 1, 1, 1, 1 };
        private static byte[] me2 = new byte[5] { 2, 2, 2, 2, 2 };
        private static byte[] me3 = new byte[5] { 3, 3, 3, 3, 3 };

        /// <summary>
        /// Returns the comma-separated "services" query value as a list. For example, a query
        /// "services=A,B" yields ["A","B"]. Without that key, the list is empty. Schemes not
        /// starting with "http" throw, and https passes that check. The Uri constructor throws on a
        /// malformed URL.
        /// </summary>
        public static List<string> GetSAPBapisFromURL(string url)
        {
            List<string> res=new List<string>();
            Uri uri = new Uri(url);
            if (!uri.Scheme.StartsWith("http"))
                throw new Exception("can't list RFC with this protocol [" + uri.Scheme + "] for the service URL");

            System.Collections.Specialized.NameValueCollection qscoll = System.Web.HttpUtility.ParseQueryString(uri.Query);

            // Checking AllKeys first avoids calling Split on a null value when the key is absent.
            if(qscoll.AllKeys.Contains("services"))
                res.AddRange(qscoll["services"].Split(',').ToList());

            return res;
        }

        /// <summary>
        /// A missing or unparsable value gives 0; a negative long wraps in the unchecked cast, so
        /// -1 becomes UInt64.MaxValue, the same on both sides of a comparison.
        /// </summary>
        public static UInt64 GetLastTimeConfigChanged(IReadWriteConfig ini, string configurationName)
        {
            long ts;
            if (!long.TryParse(ini.GetProfileString(configurationName, "TimeStamp", "0"), out ts))
                ts = 0;
            return (UInt64)ts;
        }

        /// <summary>
        /// Convenience overload that opens the INI file itself; MatchesSavedConfig uses it to get
        /// the current stored value.
        /// </summary>
        public static UInt64 GetLastTimeConfigChanged(string configurationName)
        {
            IReadWriteConfig iniRW = new ReadWriteConfigWithIni(INI);
            return GetLastTimeConfigChanged(iniRW, configurationName);
        }

        /// <summary>
        /// Copies the scalar settings and clones DefaultArraySizeByMethod, both login infos and
        /// CachingPolicies through their own Clone, so edits to the copy's nested objects do not
        /// reach this instance.
        /// </summary>
        public object Clone()
        {
            Config res = new Config();
            res.configurationName = configurationName;
            res.credentialsType = credentialsType;
            res.Timeout = Timeout;
            res.SoapTraceFile = SoapTraceFile;
            res.DontUseBulkCopy = DontUseBulkCopy;
            res.SqlServerInstance = SqlServerInstance;
            res.SqlServerDDI = SqlServerDDI;
            res.DefaultArraySize = DefaultArraySize;
            res.DefaultArraySizeByMethod=(DefaultArraySizeByMethod)DefaultArraySizeByMethod.Clone();
            res.ShowAllParameterTables = ShowAllParameterTables;
            res.ServiceURL = ServiceURL;
            res.WindowsUser = WindowsUser;
            res.WindowsPass = WindowsPass;
            res.WindowsDomain = WindowsDomain;
            res.CredentialsType = CredentialsType;
            res.EnableSQL2005DataSetSupport = EnableSQL2005DataSetSupport;
            res.UserParameterAutoUpdateInfos = (LoginParameterAutoUpdateInfo)UserParameterAutoUpdateInfos.Clone();
            res.PasswordParameterAutoUpdateInfos = (LoginParameterAutoUpdateInfo)PasswordParameterAutoUpdateInfos.Clone();
            res.KeepTempTables = KeepTempTables;
            res.TryKeepInitialNamesInTempTables = TryKeepInitialNamesInTempTables;
            res.CachingPolicies=(OneServiceCachingPolicies)CachingPolicies.Clone();
            res.SapMode = SapMode;
            res.SapClientId = SapClientId;
            res.SapR3Mode = SapR3Mode;
            res.M3Mode = M3Mode;
            res.LastM3WSHtmlPage=LastM3WSHtmlPage;
            res.SqlServerDDIIsConfigSpecific=SqlServerDDIIsConfigSpecific;
            res.ShowOutputTableAlways=ShowOutputTableAlways;
            res.ShowAllIdColumns=ShowAllIdColumns;
            res.DefaultVarcharSize=DefaultVarcharSize;
            res.AutomaticEmptyArrays=AutomaticEmptyArrays;
            res.IgnoreErrorWhenCreatingEmptyArrays=IgnoreErrorWhenCreatingEmptyArrays;
            res.ShowSQL = ShowSQL;
            res.MaxRowsByTableInSQLServer = MaxRowsByTableInSQLServer;
            return res;
        }
    }
}
