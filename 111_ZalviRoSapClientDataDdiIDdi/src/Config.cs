/*
 * Loads, saves, compares and clones the connection settings for one named configuration, and
 * builds an ERPConnect R3connection from them. ReadConfig and WriteConfig each open the ddisap.ini
 * file and use configurationName as the section, with base.ReadConfig or base.WriteConfig called
 * first. CreateR3ConnectionFromConfig turns the stored values into a connection and opens it.
 * MatchesSavedConfig compares this instance with a new Config built from the same name, using a
 * joined string of selected values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Sap.Client.Config.SapLogon;
using ZalviRo.Sap.Client.Data.Catalog;
using ZalviRo.Sap.Client.Data.Trace;
using ERPConnect;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
    /// <summary>
    /// Extends the shared Config base with SAP connection settings, and implements ICloneable so a
    /// caller can get an independent copy to edit.
    /// </summary>
    public class Config :
        ZalviRo.Data.Ddi.IDdi.Config<ReadWriteConfigWithIni>
        ,
        ICloneable
    {
        /// <summary>
        /// The same file name is returned by getIniFileName, so the base class and this class read
        /// and write the same ini file.
        /// </summary>
        public const string INI = "ddisap.ini";
        public const string GeneralSection = "General";

        public TraceMainLevelEnum ZalviRoSapClientDataTraceMainLevel;
        public TraceCubeSubLevelEnum ZalviRoSapClientDataTraceCubeLevel;
        public OptionsEnum Options;

        //Global settings and options
        public bool UseSapGuiConfig { get; set; }
        public string SapGuiConfig { get; set; }
        public string SapLogonIniPath { get; set; }

        public string Host { get; set; }
        public int SystemNumber { get; set; }
        public string MessageServer { get; set; }
        public string LogonGroup { get; set; }
        public string Sid { get; set; }
        public string Mandt { get; set; }
        public string Language { get; set; }

        public string SqlServerDDI { get; set; }

        public bool UseLoadBalancing { get; set; }

        public bool ShowCubes { get; set; }
        public bool GlobalArea { get; set; }

        /// <summary>
        /// Starts empty, so RFCList is never null on a new instance unless a caller assigns null
        /// through the setter.
        /// </summary>
        private IList<string> rfcList = new List<string>();
        public IList<string> RFCList
        {
            set
            {
                // The setter stores the given list itself, not a copy, so later changes by the
                // caller show up here.
                rfcList = value;
            }
            get
            {
                return rfcList;
            }
        }

        public bool ShowMdx { get; set; }

        public bool ShowMdxVirtualTable { get; set; }

        public string LogDir { get; set; }
        public bool KeepTempTables { get; set; }

        /// <summary>
        /// Message server, logon group and SID stay null here. CreateR3ConnectionFromConfig
        /// replaces them with empty strings for that reason.
        /// </summary>
        public Config()
            : base()
        {
            //SapGuiConfig
            UseSapGuiConfig = false;
            SapGuiConfig = string.Empty;

            Host = "minisap vpn";
            SystemNumber = 0;
            Mandt = "001";
            Language = "EN";
            LogDir = string.Empty;

            UseLoadBalancing = false;

            ShowCubes = true;
            GlobalArea = true;
        }

        public Config(string configurationName)
            : base(configurationName)
        {
        }

        public override void ReadConfig(string configurationName)
        {
            base.ReadConfig(configurationName);

            IReadWriteConfig cnfg = new ReadWriteConfigWithIni(INI);

            // Both trace levels fall back to 0 when the key is missing. WriteConfig does not write
            // them back.
            ZalviRoSapClientDataTraceMainLevel = (TraceMainLevelEnum)cnfg.GetProfileULong(configurationName, "ZalviRoSapClientDataTraceMainLevel", 0ul);
            ZalviRoSapClientDataTraceCubeLevel = (TraceCubeSubLevelEnum)cnfg.GetProfileULong(configurationName, "ZalviRoSapClientDataTraceCubeLevel", 0ul);

            //Global settings
            UseSapGuiConfig = 0 != cnfg.GetProfileInt(configurationName, "UseSapGuiConfig", 0);
            SapGuiConfig = cnfg.GetProfileString(configurationName, "SapGuiConfig", string.Empty);
            SapLogonIniPath = cnfg.GetProfileString(configurationName, "SapLogonIniPath", string.Empty);

            // A missing key gives a different host default than the parameterless constructor
            // uses.
            Host = cnfg.GetProfileString(configurationName, "Host", "192.168.0.30");
            SystemNumber = cnfg.GetProfileInt(configurationName, "SystemNumber", 0);
            MessageServer = cnfg.GetProfileString(configurationName, "MessageServer", string.Empty);
            LogonGroup = cnfg.GetProfileString(configurationName, "LogonGroup", string.Empty);
            Sid = cnfg.GetProfileString(configurationName, "Sid", string.Empty);
            Mandt = cnfg.GetProfileString(configurationName, "Mandt", "000").Trim();
            // Left-pads the client to three digits. For example, "1" becomes "001", and a blank
            // value trimmed to "" becomes "000". Longer values are kept as they are.
            while (Mandt.Length < 3)
            {
                Mandt = "0" + Mandt;
            }
            Language = cnfg.GetProfileString(configurationName, "Language", "EN").Trim();

            UseLoadBalancing = 0 != cnfg.GetProfileInt(configurationName, "UseLoadBalancing", 0);

            ShowCubes = 0 != cnfg.GetProfileInt(configurationName, "ShowCubes", 1);
            GlobalArea = 0 != cnfg.GetProfileInt(configurationName, "GlobalArea", 1);

            // The rfc value may use comma, semicolon or tab as separators. For example, "Z_B;
            // Z_A,\tZ_B" splits into "Z_B", " Z_A", "Z_B" before trimming.
            IEnumerable<string> arr = cnfg.GetProfileString(configurationName, "rfc", string.Empty).Split(',', ';', '\t');

            SortedList oldRFCList = new SortedList();

            Dictionary<string, int> listDict = new Dictionary<string, int>();

            foreach (string item in arr)
            {
                string data = item.Trim();
                // Empty entries are skipped. The dictionary check keeps duplicates out because
                // SortedList.Add throws on an existing key.
                if (data != string.Empty && !listDict.ContainsKey(data))
                {
                    oldRFCList.Add(data, data);
                    listDict[data] = 1;
                }
            }

            // The SortedList keys come out in sorted order, so the example above ends up as
            // ["Z_A", "Z_B"], sorted and without duplicates.
            IEnumerable<string> myEnumerableList = oldRFCList.Keys.Cast<string>().Select(data => data);
            rfcList = myEnumerableList.ToList<string>();

            // The literal is the default bit set used only when the Options key is absent.
            Options = (OptionsEnum)cnfg.GetProfileULong(configurationName, "Options", 524032ul);

            SqlServerDDI = cnfg.GetProfileString(configurationName, "SqlServerDDI", "Local SQL Server");

            ShowMdx = 0 != cnfg.GetProfileInt(configurationName, "ShowMdx", 0);
            ShowMdxVirtualTable = 0 != cnfg.GetProfileInt(configurationName, "ShowMdxVirtualTable", 0);

            LogDir = cnfg.GetProfileString(configurationName, "LogDir", string.Empty);
            KeepTempTables = 0 != cnfg.GetProfileInt(configurationName, "KeepTempTables", 0);
        }

        public override void WriteConfig(string configurationName)
        {
            base.WriteConfig(configurationName);

            IReadWriteConfig cnfg = new ReadWriteConfigWithIni(INI);
            //Global settings
            cnfg.WriteProfileInt(configurationName, "UseSapGuiConfig", UseSapGuiConfig ? 1 : 0);
            cnfg.WriteProfileString(configurationName, "SapGuiConfig", SapGuiConfig);
            cnfg.WriteProfileString(configurationName, "SapLogonIniPath", SapLogonIniPath);

            cnfg.WriteProfileString(configurationName, "Host", Host);
            cnfg.WriteProfileInt(configurationName, "SystemNumber", SystemNumber);
            cnfg.WriteProfileString(configurationName, "MessageServer", MessageServer);
            cnfg.WriteProfileString(configurationName, "LogonGroup", LogonGroup);
            cnfg.WriteProfileString(configurationName, "Sid", Sid);
            cnfg.WriteProfileString(configurationName, "Mandt", Mandt);
            cnfg.WriteProfileString(configurationName, "Language", Language);

            cnfg.WriteProfileInt(configurationName, "UseLoadBalancing", UseLoadBalancing ? 1 : 0);

            cnfg.WriteProfileInt(configurationName, "ShowCubes", ShowCubes ? 1 : 0);
            cnfg.WriteProfileInt(configurationName, "GlobalArea", GlobalArea ? 1 : 0);

            // Joins the RFC names with commas only. ReadConfig accepts commas among its
            // separators, so the list reads back the same.
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (string data in this.rfcList)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                else
                {
                    first = false;
                }
                sb.Append(data);
            }
            cnfg.WriteProfileString(configurationName, "rfc", sb.ToString());

            // Options is written as an unsigned long, which matches the GetProfileULong read in
            // ReadConfig.
            cnfg.WriteProfileULong(configurationName, "Options", true, (ulong)this.Options);

            cnfg.WriteProfileString(configurationName, "SqlServerDDI", SqlServerDDI);
        }

        public R3connection CreateR3ConnectionFromConfig(string user, string pass)
        {
            // ConfigurationName is the name from the base class. MultithreadingEnvironment is set
            // before any other property.
            R3connection r3Connection = new R3connection(ConfigurationName);
            r3Connection.MultithreadingEnvironment = true;

            if (UseSapGuiConfig)
            {
                // When the SAP GUI logon entry is used, SapGuiConfig is passed as both of the
                // first two arguments. Host and system number then come from that entry instead of
                // from this instance.
                IOneEntry oneEntry = ZalviRo.Sap.Client.Config.SapLogon.Helper.LoadOneEntry(SapGuiConfig, SapGuiConfig, SapLogonIniPath);

                // The router string is put directly in front of the host name, giving one combined
                // host string.
                r3Connection.Host = oneEntry.GetRouterString() + oneEntry.Host;
                r3Connection.SystemNumber = oneEntry.SystemNumber;
            }
            else
            {
                r3Connection.Host = Host;
                r3Connection.SystemNumber = SystemNumber;
            }

            r3Connection.Client = Mandt;
            r3Connection.Language = Language;
            // LogDir is assigned only when it is not the empty string, so an empty setting leaves
            // the connection's own log directory unchanged.
            if (string.Empty != LogDir)
            {
                r3Connection.LogDir = LogDir;
            }

            // Logon group, message server and SID are taken from the configuration.
            r3Connection.LogonGroup = LogonGroup ?? string.Empty;
            r3Connection.MessageServer = MessageServer ?? string.Empty;
            r3Connection.Password = pass;

            r3Connection.SID = Sid ?? string.Empty;
            r3Connection.UseGui = false;
            r3Connection.UserName = user;

            if ("\u0001" != user)
            {
                r3Connection.Open(this.UseLoadBalancing);
            }

            return r3Connection;
        }

        /// <summary>
        /// True when the configuration saved under configurationName still holds what this one was
        /// read with (the driver reconnects otherwise).
        /// </summary>
        public bool MatchesSavedConfig(string configurationName)
        {
            // The result is false straight away if the name differs. Otherwise the joined values
            // must match as strings, field for field.
            return configurationName == ConfigurationName && new Config(configurationName).savedValues() == savedValues();
        }

        string savedValues()
        {
            // Values are joined with "|", and the RFC list inside is joined with ",". Fields left
            // out here, such as SqlServerDDI, KeepTempTables and the trace levels, do not affect
            // the comparison.
            return string.Join("|", UseSapGuiConfig, SapGuiConfig, SapLogonIniPath, Host, SystemNumber, MessageServer, LogonGroup, Sid, Mandt,
                Language, UseLoadBalancing, ShowCubes, GlobalArea, ShowMdx, ShowMdxVirtualTable, LogDir, Options, string.Join(",", RFCList));
        }

        protected override string getIniFileName()
        {
            return INI;
        }

        #region ICloneable Members

        public object Clone()
        {
            // Starts from the parameterless constructor's defaults, then overwrites them with this
            // instance's values.
            Config config = new Config();

            // Copies the base-class properties onto the clone first. The SAP-specific values are
            // copied after that.
            base.CopyProperties(config);


            config.UseSapGuiConfig = UseSapGuiConfig;
            config.SapGuiConfig = SapGuiConfig;
            config.SapLogonIniPath = SapLogonIniPath;
            config.Host = Host;
            config.SystemNumber = SystemNumber;
            config.MessageServer = MessageServer;
            config.LogonGroup = LogonGroup;
            config.Sid = Sid;
            config.Mandt = Mandt;
            config.Language = Language;

            config.SqlServerDDI = SqlServerDDI;
            config.UseLoadBalancing = UseLoadBalancing;

            config.ShowCubes = ShowCubes;

            config.GlobalArea = GlobalArea;
            // Builds a new list so that adding or removing RFC names on the clone does not change
            // this instance's list.
            List<string> list = new List<string>();
            list.AddRange(this.RFCList);
            config.RFCList = list;

            config.Options = this.Options;

            config.ShowMdx = this.ShowMdx;
            config.ShowMdxVirtualTable = this.ShowMdxVirtualTable;

            config.LogDir = LogDir;
            // The two trace level fields are not assigned here, so the clone keeps their default
            // value of zero.
            config.KeepTempTables = KeepTempTables;

            return config;
        }

        #endregion


    }
}
