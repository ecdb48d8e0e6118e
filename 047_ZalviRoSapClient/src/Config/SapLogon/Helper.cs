using ZalviRo.dordelix;
using ZalviRo.dordelix.Collections;
using ZalviRo.dordelix.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalviRo.Sap.Client.Config.SapLogon {
    /// <summary>
    /// static functions to load saplogon.ini configuration file (from current directory)
    /// </summary>
    public static class Helper {

        /// <summary>
        /// the name of config
        /// </summary>
        public const string SapLogonIni = "saplogon.ini";

        /// <summary>
        /// load full config
        /// </summary>
        /// <param name="specificSapLogonIniPath">if not null path where is SapLogonIni (else current directory)</param>
        public static IDictionary<string, IOneEntry> LoadConfig(string specificSapLogonIniPath)
        {
            // Keyed by description, so an ini file with two sections sharing a description keeps
            // only the last one read.
            Dictionary<string, IOneEntry> ret = new Dictionary<string, IOneEntry>();

            Ini ini = new Ini();
            string iniFile;
            // A null or empty path means the bare file name is passed to the ini reader, so where
            // it is found depends on how that reader resolves relative names.
            if (Converter.EmptyStringIfNull(specificSapLogonIniPath) != string.Empty)
            {
                iniFile = Path.Combine(specificSapLogonIniPath, SapLogonIni);
            }
            else
            {
                iniFile = SapLogonIni;
            }

            // Sections are listed from the EntryKey section; each item name is then used as the
            // section for its own keys.
            foreach (string item in ini.ReadSection("EntryKey", iniFile))
            {
                // This value is not trimmed, whereas Load trims it, so the dictionary key may keep
                // surrounding spaces that the entry's Description does not.
                string description = ini.GetProfileString("Description", item, string.Empty, iniFile);
                // Entries without a description are skipped instead of stored under an empty key.
                if (string.Empty == description) continue;
                OneEntry oneEntry = new OneEntry();
                // Null disables the checks in Load, so a listed entry with an empty host or
                // missing system number is still returned.
                oneEntry.Load(ini, item, iniFile, null);
                ret[description] = oneEntry;
            }

            return ret;
        }

        /// <summary>
        /// use "SapLogonIni" for name of sap logon panel
        /// </summary>
        /// <returns>all configuration item</returns>
        static public IDictionary<string, IOneEntry> LoadConfig()
        {
            return LoadConfig(null);
        }

        /// <summary>
        /// load only one Entry
        /// </summary>
        /// <param name="description"></param>
        /// <param name="descriptionForThrow"></param>
        /// <param name="specificSapLogonIniPath"></param>
        /// <returns></returns>
        public static IOneEntry LoadOneEntry(string description, string descriptionForThrow, string specificSapLogonIniPath)
        {
            string iniFile;
            Ini ini = new Ini();
            if (Converter.EmptyStringIfNull(specificSapLogonIniPath) != string.Empty)
            {
                iniFile = Path.Combine(specificSapLogonIniPath, SapLogonIni);
            }
            else
            {
                iniFile = SapLogonIni;
            }

            // The match is exact and untrimmed against the raw Description value, so the first
            // item whose description is exactly equal wins.
            string section = ini.ReadSection("EntryKey", iniFile).Where(
                (item) =>
                { return ini.GetProfileString("Description", item, string.Empty, iniFile) == description; }).FirstOrDefault();

            // Not finding the entry always throws, whatever descriptionForThrow holds.
            if (section == null)
              throw new ZalviRoSapClientException("Entry [" + description + "] not found.", ZalviRoSapClientExceptionEnum.ConfigurationNotFound);

            OneEntry oneEntry = new OneEntry();
            // Null is passed here, not descriptionForThrow, so a found entry with an empty host or
            // missing system number is returned without throwing.
            oneEntry.Load(ini, section, iniFile, null);

            return oneEntry;
        }

        /// <summary>
        /// use "SapLogonIni" for name of sap logon panel
        /// </summary>
        /// <param name="description"></param>
        /// <param name="descriptionForThrow">if not null name of description SAP->Logon Panel and will throw if the ini file or the description is invalid</param>
        /// <returns></returns>
        public static IOneEntry LoadOneEntry(string description, string descriptionForThrow)
        {
            return LoadOneEntry(description, descriptionForThrow, null);
        }

        /// <summary>
        /// use "SapLogonIni" for name of sap logon panel
        /// use description for generated throw description (no throw)
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static IOneEntry LoadOneEntry(string description)
        {
            return LoadOneEntry(description, null);
        }
    }

}
