/*
 * Resolves the COM agent's folder, history folder and plain and encrypted configuration file keys
 * to paths under the QUAVEVIO program data folder. GetProperty rejects a null key and throws
 * KeyNotFoundException for any key missing from the static table. It joins the found relative name
 * to the folder fetched on that call, so nothing is cached. Writes are refused.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.COM.Configuration
{
    /// <summary>
    /// Maps the COM agent's folder, history and plain and encrypted configuration keys to the QUAVEVIO
    /// program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string AgentFileFolderNameSpace = "zalviro.quavevio.agents.com.configuration.filefolder";
        public const string HistoryFolderNameSpace = "zalviro.quavevio.agents.com.configuration.historyfolder";
        public const string AgentFileFileNameSpace = "zalviro.quavevio.agents.com.configuration.filepath";
        public const string AgentEncFileFileNameSpace = "zalviro.quavevio.agents.com.configuration.encryptedfilepath";

        /// <summary>
        /// The folder key maps to ".", so its result is the data folder followed by \. rather than
        /// the bare folder, for example D:\pd\.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {AgentFileFolderNameSpace, @"."},
            {HistoryFolderNameSpace, @"history"},
            {AgentFileFileNameSpace, @"nrcomagent.xml"},
            {AgentEncFileFileNameSpace, @"nrcomagent.crp"},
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

            return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), sFileName);
        }

        /// <summary>
        /// Throws on every call, so these paths can only be read.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
