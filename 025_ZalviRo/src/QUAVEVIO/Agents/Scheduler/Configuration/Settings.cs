/*
 * Resolves the scheduler agent's folder, configuration file, trigger script folder and encrypted
 * file keys to paths under the QUAVEVIO program data folder. GetProperty throws for a null or
 * unknown key, and otherwise joins the table entry to the folder returned by the shared settings
 * folders object. WriteProperty always throws.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.Scheduler.Configuration
{
    /// <summary>
    /// Maps the scheduler agent's folder, configuration, trigger script and encrypted file keys to
    /// the QUAVEVIO program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string AgentFolderPathNameSpace = "zalviro.quavevio.agents.scheduler.configuration.folderpath";
        public const string AgentFilePathNameSpace = "zalviro.quavevio.agents.scheduler.configuration.filepath";
        public const string AgentScriptsFolderNameSpace = "zalviro.quavevio.agents.scheduler.configuration.scriptsfolder";
        public const string AgentEncFilePathNameSpace = "zalviro.quavevio.agents.scheduler.configuration.encryptedfilepath";

        /// <summary>
        /// The scripts folder key gives a subfolder path such as D:\pd\nrtriggerscripts. The folder
        /// path key gives D:\pd\. because its entry is a single dot.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {AgentFolderPathNameSpace, @"."},
            {AgentFilePathNameSpace, @"nrscheduler.xml"},
            {AgentScriptsFolderNameSpace, @"nrtriggerscripts"},
            {AgentEncFilePathNameSpace, @"nrscheduler.crp"},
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

            // Path.Combine inserts a separator only if the folder does not already end with one.
            return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), sFileName);
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
