/*
 * Resolves the syslog agent's folder, history folder and plain and encrypted configuration files
 * to paths under the QUAVEVIO program data folder. GetProperty checks for a null key and throws
 * KeyNotFoundException for keys not in the static table. It then appends the matched relative name
 * to the folder obtained on that call, so no path is stored between calls.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.Syslog.Configuration
{
    /// <summary>
    /// Maps the syslog agent's folder, history and configuration keys to paths under the QUAVEVIO
    /// program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string SyslogAgentFileFolderNameSpace = "zalviro.quavevio.agents.syslog.configuration.filefolder";
        public const string SyslogAgentFileHistoryFolderNameSpace = "zalviro.quavevio.agents.syslog.configuration.historyfolder";
        public const string SyslogAgentFilePath = "zalviro.quavevio.agents.syslog.configuration.filepath";
        public const string SyslogAgentEncryptedFilePath = "zalviro.quavevio.agents.syslog.configuration.encryptedfilepath";

        /// <summary>
        /// The two file constants lack the NameSpace suffix but are keys like the rest. All keys
        /// compare by exact, case-sensitive text.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {SyslogAgentFileFolderNameSpace, @"."},
            {SyslogAgentFilePath, @"nrsyslogagent.xml" },
            {SyslogAgentEncryptedFilePath, @"nrsyslogagent.crp" },
            {SyslogAgentFileHistoryFolderNameSpace, @"history"}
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
        /// Throws on every call, leaving these settings read-only.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
