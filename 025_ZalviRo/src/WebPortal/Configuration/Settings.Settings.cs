/*
 * Maps web portal setting keys to files and folders. The temp folder key resolves under the folder
 * from GetRENRINOAllUsersTempFolder, and every other key resolves under the folder from
 * GetRENRINOProgramDataFolder. GetProperty checks the key against a static dictionary of relative
 * paths before it chooses the base folder.
 */
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;
using System;

namespace ZalviRo.WebPortal.Configuration
{
    internal class Settings : ISettingProperty
    {
        public const string
            ZalviRoWebPortalSettings = "zalviro.webportal.settings.filepath",
            ZalviRoWebPortalTempFolder = "zalviro.webportal.tempfolder",
            ZalviRoWebPortalPubFolder = "zalviro.webportal.publicationfolder",
            ZalviRoWebPortalThumbnailsForlder = "zalviro.webportal.thumbnailsfolder",
            ZalviRoWebPortalUploadedPBIReportsMapFilePath = "zalviro.webportal.pbi.reports.map.filepath";
        /// <summary>
        /// Keys must be unique because the initializer calls Add; a duplicate throws at static
        /// initialization. Values with a backslash, such as web\publication, are passed to
        /// Path.Combine as written.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2FileName =
            new Dictionary<string, string>
            {
                { ZalviRoWebPortalSettings,  @"web_settings.config" },
                { ZalviRoWebPortalTempFolder,  @"web" },
                // relative path
                { ZalviRoWebPortalPubFolder,  @"web\publication" },
                { ZalviRoWebPortalThumbnailsForlder, @"web\thumbnails" },
                { ZalviRoWebPortalUploadedPBIReportsMapFilePath,  @"UploadedPBIReportsMap.xml" },
            };
        private static ISettingsFolders settingsFolders = new SettingsFolders();

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");
            string fileName;
            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out fileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            // Ordinal equality on the key picks the base folder: ZalviRoWebPortalTempFolder gives
            // T\web for all-users temp folder T, while ZalviRoWebPortalPubFolder gives
            // D\web\publication for data folder D, so the two web folders sit under different
            // roots.
            if (NameSpace == ZalviRoWebPortalTempFolder)
                return Path.Combine(settingsFolders.GetRENRINOAllUsersTempFolder(), fileName);
            else
                return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);
        } // GetProperty
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        } // WriteProperty
        #endregion

    } // class Settings
} // namespace ZalviRo.WebPortal.Configuration
