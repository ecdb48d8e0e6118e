/*
 * Maps the OData server settings namespace to the file ZalviRo.OData.Server.config inside the
 * folder from GetRENRINOProgramDataFolder. GetProperty rejects null, throws KeyNotFoundException
 * for any other key, and otherwise joins folder and file name with Path.Combine.
 */
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;
using System;

namespace ZalviRo.MS.OData.Server.Configuration
{
    internal class Settings : ISettingProperty
    {
        public const string
            CnDODataPortalSettings = "zalviro.cndodata.settings.filepath";

        private static IDictionary<string, string> mapNameSpace2FileName =
            new Dictionary<string, string>
            {
                { CnDODataPortalSettings,  @"ZalviRo.OData.Server.config" },
            };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");
            string fileName;
            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out fileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            // Every map value is a non-null file name, so the result is always folder plus file;
            // with data folder D this gives D\ZalviRo.OData.Server.config.
            return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);
        } // GetProperty
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        } // WriteProperty
        #endregion

    } // class Settings
} // namespace ZalviRo.MS.OData.Server.Configuration
