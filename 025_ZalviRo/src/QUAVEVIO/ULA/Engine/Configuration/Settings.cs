/*
 * Resolves the filter engine's folder, history folder and plain and encrypted configuration files
 * to paths under the QUAVEVIO program data folder. GetProperty rejects a null key with
 * ArgumentNullException and an unknown one with KeyNotFoundException. It then appends the matched
 * relative name to the folder fetched on that call.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.ULA.Engine.Configuration
{
    /// <summary>
    /// Maps filter engine keys to paths under the QUAVEVIO program data folder. Keys are matched exactly
    /// and are case-sensitive.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string FileFolderNS = "zalviro.quavevio.ula.engine.configuration.filefolder";
        public const string HistoryFolderNS = "zalviro.quavevio.ula.engine.configuration.historyfolder";
        public const string FilePathNS = "zalviro.quavevio.ula.engine.configuration.filepath";
        public const string EncryptedFilePathNS = "zalviro.quavevio.ula.engine.configuration.encryptedfilepath";

        /// <summary>
        /// The folder key maps to ".", giving D:\pd\. rather than D:\pd, while the history key
        /// gives D:\pd\history.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {FileFolderNS, @"."},
            {HistoryFolderNS, @"history"},
            {FilePathNS, @"nrfilter.xml"},
            {EncryptedFilePathNS, @"nrfilter.crp"},
        };

        /// <summary>
        /// Static, so one instance serves every object of this class.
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

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
