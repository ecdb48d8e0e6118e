/*
 * Resolves the NEACLI agent's working folder, history folder, configuration files and
 * initialization file to paths under the QUAVEVIO program data folder. A key is first checked for
 * null, then looked up in a static, case-sensitive table. The found relative name is appended to
 * the folder fetched on that call.
 */
using System;
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.NEACLI.Configuration
{
    /// <summary>
    /// Maps the NEACLI agent's keys, including its initialization file, to paths under the QUAVEVIO
    /// program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string FileFolderNS = "zalviro.quavevio.agents.neacli.configuration.filefolder";
        public const string HistoryFolderNS = "zalviro.quavevio.agents.neacli.configuration.historyfolder";        
        public const string ConfFilePathNS = "zalviro.quavevio.agents.neacli.configuration.filepath";
        public const string EncryptedFilePathNS = "zalviro.quavevio.agents.neacli.configuration.encryptedfilepath";
        public const string InitFilePathNS = "zalviro.quavevio.agents.neacli.initialization.filepath";

        /// <summary>
        /// The initialization file sits directly in the data folder beside the agent's XML and
        /// encrypted files rather than in a subfolder.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {FileFolderNS, @"."},
            {HistoryFolderNS, @"history"},
            {ConfFilePathNS, @"neacliagent.xml"},
            {EncryptedFilePathNS, @"neacliagent.crp"},
            {InitFilePathNS, @"netasq.ca"},
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string sFileName = null;
            // Lookup needs the exact constant text, so a differently cased key throws
            // KeyNotFoundException.
            if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out sFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            if (sFileName == null)
                return settingsFolders.GetQUAVEVIOProgramDataFolder();

            return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), sFileName);
        }

        /// <summary>
        /// Always throws, so callers cannot change these paths.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
