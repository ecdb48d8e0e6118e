/*
 * Resolves keys for the local WMI agent and for a remote WMI server and client to paths under the
 * QUAVEVIO program data folder. All keys share one static table and one lookup. GetProperty
 * rejects a null key, throws for any key not in the table, and appends the matched relative name
 * to the folder fetched on that call. WriteProperty always throws, so the table is the only source
 * of these paths.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.WMI.Configuration
{
    /// <summary>
    /// Maps the keys for the local WMI agent and the remote WMI server and client to paths under
    /// the QUAVEVIO program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string FileFolderNameSpace = "zalviro.quavevio.agents.wmi.configuration.filefolder";
        public const string HistoryFolderNameSpace = "zalviro.quavevio.agents.wmi.configuration.historyfolder";
        public const string FilePathNS = "zalviro.quavevio.agents.wmi.configuration.filepath";
        public const string EncryptedFilePathNS = "zalviro.quavevio.agents.wmi.configuration.encryptedfilepath";
        public const string FilePathNSRemoteSvr = "zalviro.quavevio.agents.remotewmi.server.configuration.filepath";
        public const string EncryptedFilePathFilePathRemoteNS = "zalviro.quavevio.agents.remotewmi.server.configuration.encryptedfilepath";
        public const string FilePathNSRemoteCli = "zalviro.quavevio.agents.remotewmi.client.configuration.filepath";
        /// <summary>
        /// This key and the local history key both map to history, so both resolve to the same
        /// folder.
        /// </summary>
        public const string HistoryFolderRemoteSrvNS = "zalviro.quavevio.agents.remotewmi.client.configuration.historyfolder";


        /// <summary>
        /// There is one entry per constant. The server and client files differ by name: the server
        /// key gives D:\pd\nrwmiserver.xml and the client key gives D:\pd\nrremotewmisvc.xml.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {FileFolderNameSpace, @"."},
            {FilePathNS, @"nrwmiagent.xml"},
            {EncryptedFilePathNS, @"nrwmiagent.crp"},
            {FilePathNSRemoteSvr, @"nrwmiserver.xml"},
            {EncryptedFilePathFilePathRemoteNS, @"nrwmiserver.crp"},
            {FilePathNSRemoteCli, @"nrremotewmisvc.xml"},            
            {HistoryFolderNameSpace, @"history"},
            {HistoryFolderRemoteSrvNS, @"history"},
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

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
