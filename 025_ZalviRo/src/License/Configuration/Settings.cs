/*
 * Resolves licence and SSD certificate keys to paths under the ZalviRo program data folder rather
 * than the QUAVEVIO one. GetProperty looks the key up in a static table of relative names. It
 * returns the folder itself when the entry is null, and otherwise joins the entry to the folder.
 * WriteProperty refuses every write.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;
using ZalviRo;

namespace ZalviRo.License.Configuration
{
    /// <summary>
    /// Maps licence keys to paths under the ZalviRo program data folder, not the QUAVEVIO one.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string LicenseDirectoryNameSpace = "zalviro.license.path";
        public const string LicenseFileNameSpace = "zalviro.license.filepath";
        public const string LicenseXslDirectoryNameSpace = "zalviro.license.xsl.path";
        public const string LicenseXslFileNameSpace = "zalviro.license.xsl.filepath";
        public const string SSDLicenseFileNameSpace = "zalviro.ssdlicense.filepath";
        public const string SSDLicenseXslFileNameSpace = "zalviro.ssdlicense.xsl.filepath";

        /// <summary>
        /// Keys must match exactly and with the same case, because the dictionary uses the default
        /// string comparer. Entries starting with .\ keep that segment after Path.Combine; for
        /// example, a folder D:\pd gives D:\pd\.\License\vlicense_html.xsl.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>()
        {
            {LicenseDirectoryNameSpace, null},
            {LicenseFileNameSpace, @"_license.cert"},
            {LicenseXslDirectoryNameSpace, @"License"},
            {LicenseXslFileNameSpace, @".\License\vlicense_html.xsl"},
            {SSDLicenseFileNameSpace, @"_ssd.cert"},
            {SSDLicenseXslFileNameSpace, @".\License\vssd_html.xsl"}
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string FileName = null;

            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            // Only the directory key maps to null, so only it yields the bare folder.
            if (FileName == null)
                return settingsFolders.GetZalviRoProgramDataFolder();

            return Path.Combine(settingsFolders.GetZalviRoProgramDataFolder(), FileName);
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
