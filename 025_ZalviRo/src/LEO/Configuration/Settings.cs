/*
 * Maps the LEO configuration names, including the receiver file, to paths under the program data
 * folder that SettingsFolders reports. Only reading is supported; WriteProperty always throws
 * NotImplementedException.
 */
using ZalviRo.Configuration.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.LEO.Configuration
{
    internal class Settings : ISettingProperty
    {
        public const string ConfigDirectoryNameSpace = "zalviro.leo.path";
        public const string ConfigFileNameSpace = "zalviro.leo.filepath";
        public const string QUAVEVIOReceiverConfigFileNameSpace = "zalviro.leo.quavevio.receiver.filepath";

        /// <summary>
        /// The keys match the three public constants. The null entry resolves to the folder itself,
        /// and each other entry resolves to its file name inside that folder.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>(){
            {"zalviro.leo.path", null},
            {"zalviro.leo.filepath","leosscfg.xml"},
            {"zalviro.leo.quavevio.receiver.filepath","d7nrreceiver.xml"}
        };

        // Main function for retrieving settings value
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
            {
                throw new ArgumentNullException("NameSpace");
            }
            string fileName;
            // A name not in the map raises KeyNotFoundException. Matching is exact and
            // case-sensitive, since the dictionary uses the default comparer.
            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out fileName))
            {
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }

            if (fileName == null)
            {
                return settingsFolders.GetRENRINOProgramDataFolder();
            }
            // For example, "zalviro.leo.quavevio.receiver.filepath" gives the data folder combined
            // with "d7nrreceiver.xml".
            return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);
        }

        /// <summary>
        /// Static and shared by all instances. Static initializers run before the first GetProperty
        /// call, so it is already set when that call uses it.
        /// </summary>
        private static ISettingsFolders settingsFolders = new SettingsFolders();

        // Main function to write a setting value - not supported by the current version
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        }
    }
}
