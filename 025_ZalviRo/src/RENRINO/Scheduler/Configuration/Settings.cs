/*
 * Resolves the RENRINO scheduler's task file, its backup copy and the database output template
 * folder to paths under the RENRINO program data folder. GetProperty throws for a null or unknown
 * key, and otherwise joins the table entry to that folder. WriteProperty always throws.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;
using ZalviRo;

namespace ZalviRo.RENRINO.Scheduler.Configuration
{
    /// <summary>
    /// Maps the RENRINO scheduler's task file, its backup and the template folder to paths under the
    /// RENRINO program data folder.
    /// </summary>
    class Settings : ISettingProperty
    {   
        public const string ZalviRoSchedulerFileNameSpace = "zalviro.scheduler.filepath";
        public const string ZalviRoSchedulerBackupFileNameSpace = "zalviro.scheduler.backup.filepath";
		public const string ZalviRoSchedulerFMTFolderSpace = "zalviro.scheduler.fmtfolder";

        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>()
        {
            {ZalviRoSchedulerFileNameSpace, @"d7tasks.xml"},
            {ZalviRoSchedulerBackupFileNameSpace, @"d7tasks_backup.xml"},
            {ZalviRoSchedulerFMTFolderSpace, @".\templates\Database Output"},
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string FileName = null;

            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            // The path is not normalised, so the template folder key keeps its .\ segment, for
            // example D:\rd\.\templates\Database Output. The task file and its backup share one
            // folder.
            return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), FileName);
        }

        /// <summary>
        /// Read-only: every call throws.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
