/*
 * Resolves the reverse-DNS action's cache folder key to a DataFiles subfolder of the QUAVEVIO
 * program data folder. GetProperty throws for a null or unknown key, and otherwise combines the
 * entry with the folder obtained on that call.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.ULA.ActionsInits.RDNS.Configuration
{
    /// <summary>
    /// Maps the reverse-DNS action's cache folder key to a path under the QUAVEVIO program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string CacheFolderPathNS = "zalviro.quavevio.ula.actionsinits.rdns.cachefolder";

        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {CacheFolderPathNS, @"DataFiles"},
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string sFileName = null;
            if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out sFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            if (sFileName == null)
                return settingsFolders.GetQUAVEVIOProgramDataFolder();

            // For a data folder D:\pd, the cache key yields D:\pd\DataFiles. The folder is not
            // created here.
            return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), sFileName);
        }

        /// <summary>
        /// Throws on every call, so the mapping is read-only.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
