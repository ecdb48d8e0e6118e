/*
 * Resolves the log archive's plain and encrypted configuration file keys to nrlogvault.xml and
 * nrlogvault.crp in the QUAVEVIO program data folder. GetProperty validates the key, looks it up
 * in the static table and joins the file name to the folder returned on that call.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;

namespace ZalviRo.QUAVEVIO.LogArchive.Configuration
{
    /// <summary>
    /// Maps the log archive's plain and encrypted configuration file keys to files in the QUAVEVIO
    /// program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string CnDNSILogArchiveFileNameSpace = "zalviro.quavevio.logarchive.configuration.filepath";
        public const string CnDNSIEncFileNameSpace = "zalviro.quavevio.logarchive.configuration.encryptedfilepath";

        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>()
        {
            {CnDNSILogArchiveFileNameSpace, @"nrlogvault.xml"},
            {CnDNSIEncFileNameSpace, @"nrlogvault.crp"},
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string FileName = null;

            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            // Every entry names a file, so the result always ends in a file name, for example
            // D:\pd\nrlogvault.crp for the encrypted key.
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
