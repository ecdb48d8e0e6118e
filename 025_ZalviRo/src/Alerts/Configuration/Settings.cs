/*
 * Maps the alerts configuration names to paths under the program data folder that SettingsFolders
 * reports. Reading goes through GetProperty, and WriteProperty always throws
 * NotImplementedException.
 */
using ZalviRo.Configuration.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.Alerts.Configuration
{
    internal class Settings : ISettingProperty
    {
        public const string ConfigDirectoryNameSpace = "zalviro.alerts.path";
        public const string ConfigFileNameSpace = "zalviro.alerts.filepath";

        /// <summary>
        /// The keys are the values of the two public constants. A null file name marks a key that
        /// resolves to the folder itself rather than to a file inside it.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>(){
            {"zalviro.alerts.path", null},
            {"zalviro.alerts.filepath","Alerts.xml"},
        };

        // Main function for retrieving settings value
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
            {
                throw new ArgumentNullException("NameSpace");
            }
            string fileName;
            // Any name that is not in the map raises KeyNotFoundException rather than returning
            // null. This includes a name that differs only in case, because the dictionary uses
            // the default case-sensitive comparer.
            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out fileName))
            {
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }

            if (fileName == null)
            {
                return settingsFolders.GetRENRINOProgramDataFolder();
            }
            // For example, "zalviro.alerts.filepath" gives the data folder combined with
            // "Alerts.xml".
            return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);
        }

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        // Main function to write a setting value - not supported by the current version
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        }
    }
}
