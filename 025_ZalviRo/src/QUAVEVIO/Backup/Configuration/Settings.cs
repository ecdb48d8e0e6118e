/*
 * Resolves the single backup key to the nrbackup.xml file in the QUAVEVIO program data folder.
 * GetProperty throws for a null or unknown key, and otherwise joins the file name to the folder
 * fetched on that call. Writes are refused.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;

namespace ZalviRo.QUAVEVIO.Backup.Configuration
{
    /// <summary>
    /// Maps the backup configuration key to nrbackup.xml in the QUAVEVIO program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string CnDNSIBackupFileNameSpace = "zalviro.quavevio.backup.configuration.filepath";
        
        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>()
        {
            { CnDNSIBackupFileNameSpace, @"nrbackup.xml" },
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string FileName = null;

            // Matching is exact and case-sensitive, so any key other than the one constant throws
            // KeyNotFoundException.
            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), FileName);
        }

        /// <summary>
        /// Always throws.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
