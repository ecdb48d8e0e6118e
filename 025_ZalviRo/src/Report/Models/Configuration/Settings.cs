/*
 * Maps the single report-models key to a path under the RENRINO program-data folder. The lookup is
 * exact and case-sensitive, and the result is only a joined path: the folder is neither checked
 * nor created.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.Report.Models.Configuration
{
    /// <summary>
    /// Resolves the report templates folder under the RENRINO program-data folder. Writing is not
    /// supported.
    /// </summary>
    class Settings : ZalviRo.Configuration.Common.ISettingProperty
    {
        public const string ConfigDirectoryNameSpace = "zalviro.report.models.path";

        #region Hash Tables
        /// <summary>
        /// Example: if the program-data folder is ...\&lt;CompanyName&gt;\RENRINO,
        /// "zalviro.report.models.path" gives ...\RENRINO\Templates.
        /// </summary>
        static private readonly IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>() {
            { ConfigDirectoryNameSpace, @"Templates" },
        };
        
        static ZalviRo.Configuration.Common.ISettingsFolders settingsFolders = new ZalviRo.Configuration.Common.SettingsFolders();

        #endregion Hash Tables

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
            {
                throw new ArgumentNullException("NameSpace");
            }

            string FileName = null;

            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
            {
                // Also reached for a mixed-case key that passed the lowercasing router, since this
                // table has no lowercasing step.
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }

            // A key mapped to null would return the program-data folder itself; the only entry
            // here has a name, so this branch is not taken.
            if (FileName == null)
            {
                return settingsFolders.GetRENRINOProgramDataFolder();
            }
            else
            {
                return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(),
                    FileName);
            }
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
