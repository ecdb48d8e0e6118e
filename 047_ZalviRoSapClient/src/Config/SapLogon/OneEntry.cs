/*
 * Holds one connection entry from the saplogon.ini file and fills it from a single section name.
 * The constructor gives every property a value, so an entry that is built but never loaded has no
 * null strings. Load then reads each key of the section through the Ini reader, trimming text
 * values and passing a fallback for missing keys. Helper creates an entry, calls Load with null
 * for descriptionForThrow and hands it out as IOneEntry; GetRouterString picks one of the two
 * router strings by RouterChoice.
 */
using ZalviRo.dordelix;
using ZalviRo.dordelix.Collections;
using ZalviRo.dordelix.Misc;
using ZalviRo.Sap.Client;
using System;
using System.Linq;

namespace ZalviRo.Sap.Client.Config.SapLogon {
    /// <summary>
    /// one configuration item
    /// </summary>
    internal class OneEntry : IOneEntry
    {
        /// <summary>
        /// init
        /// </summary>
        public OneEntry()
        {
            // Defaults mostly mirror the fallbacks Load passes, but SystemNumber starts at 0 here
            // while Load falls back to -1, so an unloaded entry and a loaded one without a
            // Database key can differ.
            Description = string.Empty;
            Host = string.Empty;
            SystemNumber = 0;
            System = 3;
            Address = string.Empty;
            SystemName = string.Empty;
            MSSrvName = string.Empty;
            MSSrvPort = string.Empty;
            Router = string.Empty;
            Router2 = string.Empty;
            RouterChoice = 0;
            MSSysName = string.Empty;
            SessManKey = -1;
            SncName = string.Empty;
            SncChoice = string.Empty;
            Codepage = string.Empty;
            CodepageIndex = 0;
            Origin = string.Empty;
            LowSpeedConnection = false;
            Utf8Off = false;
            EncodingID = string.Empty;
            ShortcutType = 0;
            ShortcutString = string.Empty;
            ShortcutTo = string.Empty;
            ShortcutBy = string.Empty;
        }

        /// <summary>
        ///  loading from ini file the config
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="item"></param>
        /// <param name="iniFile"></param>
        /// <param name="descriptionForThrow">if not null name of description SAP->Logon Panel and will throw if the ini file or the description is invalid</param>
        public void Load(Ini ini, string item, string iniFile, string descriptionForThrow)
        {
            // Each key is looked up inside the section named by item, which Helper takes from the
            // EntryKey section. Each check below throws only when descriptionForThrow is not null,
            // and Helper always passes null, so from there an empty Description, Server or
            // Database never stops loading.
            Description = ini.GetProfileString("Description", item, string.Empty, iniFile).Trim();
            if (Description == string.Empty && descriptionForThrow != null) {
                throw new ZalviRoSapClientException("Configuration not found [" + descriptionForThrow + "]", ZalviRoSapClientExceptionEnum.ConfigurationNotFound);
            }
            Host = ini.GetProfileString("Server", item, string.Empty, iniFile).Trim();
            if (Host == string.Empty && descriptionForThrow != null) {
                throw new ZalviRoSapClientException("Server is empty for configuration [" + descriptionForThrow + "]", ZalviRoSapClientExceptionEnum.HostIsEmpty);
            }
            // The Database key is read as the system number with -1 as fallback, so the check
            // catches a missing key while a value of 0 passes.
            SystemNumber  = ini.GetProfileInt("Database", item, -1, iniFile);
            if (SystemNumber < 0 && descriptionForThrow != null)
            {
                throw new ZalviRoSapClientException("System Number is not defined for configuration [" + descriptionForThrow + "]", ZalviRoSapClientExceptionEnum.HostIsEmpty);
            }
            System = ini.GetProfileInt("System", item, 3, iniFile);
            Address = ini.GetProfileString("Address", item, string.Empty, iniFile).Trim();
            SystemName = ini.GetProfileString("SystemName", item, string.Empty, iniFile).Trim();
            MSSrvName = ini.GetProfileString("MSSrvName", item, string.Empty, iniFile).Trim();
            MSSrvPort = ini.GetProfileString("MSSrvPort", item, string.Empty, iniFile).Trim();
            Router = ini.GetProfileString("Router", item, string.Empty, iniFile).Trim();
            Router2 = ini.GetProfileString("Router2", item, string.Empty, iniFile).Trim();
            RouterChoice = ini.GetProfileInt("RouterChoice", item, 0, iniFile);
            MSSysName = ini.GetProfileString("MSSysName", item, string.Empty, iniFile).Trim();
            // The -1 fallback matches the constructor default.
            SessManKey = ini.GetProfileInt("SessManKey", item, -1, iniFile);
            SncName = ini.GetProfileString("SncName", item, string.Empty, iniFile).Trim();
            SncChoice = ini.GetProfileString("SncChoice", item, string.Empty, iniFile).Trim();
            Codepage = ini.GetProfileString("Codepage", item, string.Empty, iniFile).Trim();
            CodepageIndex = ini.GetProfileInt("CodepageIndex", item, 0, iniFile);
            Origin = ini.GetProfileString("Origin", item, string.Empty, iniFile).Trim();
            // Flags are stored as integers: any nonzero value, e.g. 2 or -1, becomes true, and a
            // missing key gives the fallback 0, which is false.
            LowSpeedConnection = 0!= ini.GetProfileInt("LowSpeedConnection", item, 0, iniFile);
            Utf8Off = 0!= ini.GetProfileInt("Utf8Off", item, 0, iniFile);
            EncodingID = ini.GetProfileString("EncodingID", item, string.Empty, iniFile).Trim();
            ShortcutType = ini.GetProfileInt("ShortcutType", item, 0, iniFile);
            ShortcutString = ini.GetProfileString("ShortcutString", item, string.Empty, iniFile).Trim();
            ShortcutTo = ini.GetProfileString("ShortcutTo", item, string.Empty, iniFile).Trim();
            ShortcutBy = ini.GetProfileString("ShortcutBy", item, string.Empty, iniFile).Trim();
        }

        #region public properties

        /// <summary>
        /// All properties have public setters, so values can be changed after Load. The interface
        /// exposes no setter for SystemNumber, so only code holding OneEntry can change it.
        /// </summary>
        public string Description { get; set; }

        public string Host { get; set; }

        public int SystemNumber { get;  set; }

        public int System { get; set; }

        public string Address { get; set; }

        public string SystemName { get; set; }

        public string MSSrvName { get; set; }

        public string MSSrvPort { get; set; }

        public string Router { get; set; }

        public string Router2 { get; set; }

        public int RouterChoice { get; set; }

        public string MSSysName { get; set; }

        public int SessManKey { get; set; }

        public string SncName { get; set; }

        public string SncChoice { get; set; }

        public string Codepage { get; set; }

        public int CodepageIndex { get; set; }

        public string Origin { get; set; }

        public bool LowSpeedConnection { get; set; }

        public bool Utf8Off { get; set; }

        public string EncodingID { get; set; }

        public int ShortcutType { get; set; }

        public string ShortcutString { get; set; }

        public string ShortcutTo { get; set; }

        public string ShortcutBy { get; set; }
        #endregion

        /// <summary>
        /// get the string of the router depending RouterChoice
        /// </summary>
        /// <returns></returns>
        public string GetRouterString()
        {
            string ret;

            // RouterChoice 1 selects Router2; every other value, including 0, 2 or -1, selects
            // Router.
            if (this.RouterChoice == 1)
                ret = this.Router2;
            else
                ret = this.Router;
            // The null guard and trim run again because the setters accept any value, including
            // null or untrimmed text set after Load; e.g. a Router of "  abc " is returned as
            // "abc".
            ret = Converter.EmptyStringIfNull(ret).Trim();
            return ret;
        }
}
}
