using System;
using System.IO;

namespace DVWEB
{
    /// <summary>The settings of the tasks and schedules pages and of the Excel export (appSettings, else these defaults).</summary>
    public partial class Global
    {
        /// <summary>How many tasks the schedule page's task lists show without scrolling.</summary>
        public static int NbTasksToDisplay { get { return GetInt("NbTasksToDisplay", 10); } }

        /// <summary>The engine's installation folder (its outXLSX model workbooks are under it).</summary>
        public static string RENRINOInstallFolder
        {
            get { return GetAppSettingValue("RENRINOInstallFolder", ZalviRo.Configuration.Common.SettingsFolders.StaticGetRENRINOInstallFolder(false) ?? AppDomain.CurrentDomain.BaseDirectory); }
        }

        /// <summary>A new file of that name in a folder of its own under the temp folder.</summary>
        public static string GetNewTempFile(string fileName)
        {
            string folder = Path.Combine(TempFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Path.GetFileName(string.IsNullOrEmpty(fileName) ? "export" : fileName));
        }
    }
}
