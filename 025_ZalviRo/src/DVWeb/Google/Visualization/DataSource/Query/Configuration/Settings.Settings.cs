/*
 * Resolves a setting namespace key to a file path for the visualization query component. The only
 * known key maps to an ini file name, and GetProperty joins that name onto the folder returned by
 * GetRENRINOProgramDataFolder. The map and the folder source are static and shared by every
 * instance.
 */
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;
using System;

namespace ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Configuration
{
    internal class Settings : ISettingProperty
    {
        public const string
            JavaVMConfigIniNameSpace = "zalviro.portal.google.visualization.query.jvm.config.filepath";

        private static IDictionary<string, string> mapNameSpace2IniFileName =
            new Dictionary<string, string>
            {
                { JavaVMConfigIniNameSpace,  @"ZalviRo.DVWeb.Google.Visualization.DataSource.Query.ini" },
            };
        private static ISettingsFolders settingsFolders = new SettingsFolders();

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");
            string iniFileName;
            // Lookup is ordinal and case-sensitive, so an unknown or differently cased key throws
            // KeyNotFoundException instead of returning null.
            if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out iniFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            if (iniFileName == null)
                return settingsFolders.GetRENRINOProgramDataFolder();
            else return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), iniFileName);
        } // GetProperty
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        } // WriteProperty
        #endregion

    } // class Settings
} // namespace ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Configuration
