/*
 * Resolves the LEA agent's working folder, history folder and plain and encrypted configuration
 * files to paths under the QUAVEVIO program data folder. GetProperty validates the key, finds its
 * relative name in the static table and joins it to the folder requested on each call. Writes
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.LEA.Configuration
{
    /// <summary>
    /// Maps the LEA agent's folder, history and plain and encrypted configuration keys to the QUAVEVIO
    /// program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string AgentFileFolderNameSpace = "zalviro.quavevio.agents.lea.configuration.filefolder";
        public const string FilePathNS = "zalviro.quavevio.agents.lea.configuration.filepath";
        public const string EncryptedFilePathNS = "zalviro.quavevio.agents.lea.configuration.encryptedfilepath";
        public const string HistoryFolderNameSpace = "zalviro.quavevio.agents.lea.configuration.historyfolder";

        /// <summary>
        /// Entry order has no effect on lookup. The plain and encrypted files resolve to
        /// nrleaagent.xml and nrleaagent.crp in the same folder, so both sit side by side.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {AgentFileFolderNameSpace, @"."},
            {EncryptedFilePathNS, @"nrleaagent.crp"},
            {FilePathNS, @"nrleaagent.xml"},
            {HistoryFolderNameSpace, @"history"},
        };

        /// <summary>
        /// Shared by all instances of this class and created once when the type is initialised.
        /// </summary>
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

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
