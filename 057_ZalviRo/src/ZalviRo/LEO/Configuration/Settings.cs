/*
 * Maps three fixed setting keys to paths under the program-data folder given by a shared
 * SettingsFolders instance. One key yields the folder itself and the others yield a file in it.
 * Settings can only be read, and writing throws.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.LEO.Configuration
{
    class Settings : ISettingProperty
    {
        public const string ConfigDirectoryNameSpace = "zalviro.leo.path";
        public const string ConfigFileNameSpace = "zalviro.leo.filepath";
        public const string QUAVEVIOReceiverConfigFileNameSpace = "zalviro.leo.quavevio.receiver.filepath";

        /// <summary>
        /// A null file name marks the key that resolves to the folder itself, and GetProperty
        /// checks for exactly that.
        /// </summary>
        private static IDictionary<string, String> mapNameSpace2FileName = new Dictionary<String, String>
        {
            { ConfigDirectoryNameSpace, null },
            { ConfigFileNameSpace , "leosscfg.xml" },
            { QUAVEVIOReceiverConfigFileNameSpace, "d7nrreceiver.xml" }
        };

        /// <summary>
        /// This instance is static and shared by every Settings object. The folder is asked for
        /// again on each lookup, not cached here.
        /// </summary>
        static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException(nameof(NameSpace));
            
            string fileName;

            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out fileName))
            {
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }

            if (fileName == null)
            {
                return settingsFolders.GetRENRINOProgramDataFolder();
            }

            // For example, ConfigFileNameSpace yields the program-data folder joined with
            // leosscfg.xml.
            return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
