/*
 * Resolves the flat-file agent's working folder, history folder, configuration files and log
 * folder to paths under the QUAVEVIO program data folder. GetProperty checks the key for null,
 * looks it up in a static case-sensitive table and appends the relative name to the folder
 * obtained on that call. WriteProperty always throws, so the mapping is read-only.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.FlatFile.Configuration
{
    /// <summary>
    /// Maps the flat-file agent's folder, history, configuration and log folder keys to the QUAVEVIO
    /// program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string FileFolderNameSpace = "zalviro.quavevio.agents.flatfile.configuration.filefolder";
        public const string HistoryFolderNameSpace = "zalviro.quavevio.agents.flatfile.configuration.historyfolder";
        public const string FilePathNS = "zalviro.quavevio.agents.flatfile.configuration.filepath";
        public const string EncryptedFilePathNS = "zalviro.quavevio.agents.flatfile.configuration.encryptedfilepath";
        public const string LogFolderNameSpace = "zalviro.quavevio.agents.flatfile.log.folder";
        /// <summary>
        /// Folder keys map to folder names and file keys to file names. For a data folder D:\pd,
        /// the log folder entry gives D:\pd\nrffa_log.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {FileFolderNameSpace, @"."},
            {HistoryFolderNameSpace, @"history"},
            {FilePathNS, @"nrflatfileagent.xml"},
            {EncryptedFilePathNS, @"nrflatfileagent.crp"},
            {LogFolderNameSpace, @"nrffa_log"},
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string sFileName = null;
            // An unknown key is an error rather than a null result, so callers get either a path
            // or an exception.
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
