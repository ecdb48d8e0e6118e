/*
 * Resolves the error agent's storage folder and configuration file keys to paths, normally under
 * the QUAVEVIO program data folder. For the storage folder key only, GetProperty first reads a
 * storagePath value from the local machine registry. When that yields a non-empty string, it
 * places the folder name under that path instead.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Agents.Error.Configuration
{
    class Settings : ISettingProperty
    {
        public const string StorageFolderNS = "zalviro.quavevio.agents.error.storage.filefolder";
        public const string FilePathNS = "zalviro.quavevio.agents.error.configuration.filepath";
        public const string EncryptedFilePathNS = "zalviro.quavevio.agents.error.configuration.encryptedfilepath";

        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
        {
            {StorageFolderNS, @"error agent storage"},
            {FilePathNS, @"nrerroragent.xml"},
            {EncryptedFilePathNS, @"nrerroragent.crp"},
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

            // The key has already matched the constant exactly, so this test picks out only the
            // storage folder key.
            if (NameSpace.ToLower() == StorageFolderNS)
            {
                string sStorage = null;

                try
                {
                    // If the subkey is absent, OpenSubKey returns null and the chained call
                    // throws. The empty catch swallows that, a failed cast or an access error, and
                    // leaves sStorage null so the default folder is used.
                    sStorage = (string)global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\GalbeZo\MC\Agents\Error").GetValue("storagePath");
                }
                catch
                { 
                
                }

                // An empty registry value counts as absent, for example giving D:\pd\error agent
                // storage.
                if (!string.IsNullOrEmpty(sStorage))
                    return Path.Combine(sStorage, sFileName);
            }

            return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), sFileName);
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
