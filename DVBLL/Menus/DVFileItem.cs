using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DVBLL
{
    /// <summary>The kind of an entry of a shared folder (the values pages pass in the query string as numbers).</summary>
    public enum DVFileItemType
    {
        File,
        Folder,
        GroupFolder,
        Group,
        WFVFolder,
        SecurityFolder,
        SecurityGroup,
        SecurityUser,
        SUBFOLDER,
        Query,
        Report,
        ODataReport,
        Pivot,
        Cube,
        EventsCube,
        D7VEMSharedFolderCalendarDay,
        D7VEMSharedFolderCalendarTask,
        D7VEMSharedFolderWiseDSV,
        D7VEMSharedFolderWiseUDT,
        D7VEMSharedFolderWiseAST,
        D7VEMSharedFolderWiseOBE,
        D7VEMSharedFolderWiseRDT,
        D7VEMSharedFolderWiseADC,
        D7VEMSharedFolderWV_VPL,
        None,
        QueriesFolder,
        ReportsFolder,
        ReportBook,
        CubeOlap,
        // a project (.wfv) and the folders of its queries and reports, under the engine's names
        D7VEMSharedFolderWFV = WFVFolder,
        D7VEMSharedFolderWV_VQL = QueriesFolder,
        D7VEMSharedFolderWV_VQR = ReportsFolder,
        // the names the tree of the start page uses for the same kinds
        FOLDER = Folder,
        GLIMPSE_FOLDER = WFVFolder,
        // and the names of the client tree's service
        fitNone = None,
        fitFolder = Folder,
        fitGroupFolder = GroupFolder,
        fitWFVFolder = WFVFolder,
        fitWFV = WFVFolder,
        fitQueriesFolder = QueriesFolder,
        fitReportsFolder = ReportsFolder,
        fitQuery = Query,
        fitReport = Report,
        fitReportBook = ReportBook,
        // the name the export task page gives a file of a shared folder
        SharedFolder = File
    }

    /// <summary>A file named after a date (yyyyMMdd, yyyyMM or yyyy) is shown in a calendar.</summary>
    public enum DVCalendarFileType
    {
        None,
        YYYYMMDD,
        YYYYMM,
        YYYY,
        Day = YYYYMMDD,
        Month = YYYYMM,
        Year = YYYY
    }

    /// <summary>A file or folder of a shared folder on disk.</summary>
    [Serializable]
    public class DVFileItem
    {
        /// <summary>The name of a kind of item for the access log ("Query", "Report"...); plural: its folder's name.</summary>
        public static string GetDescItemType(DVFileItemType type, bool singular)
        {
            string name = type.ToString();
            return singular ? name : name + "s";
        }

        public DVFileItem() { Items = new DVFileItemList(); IsValid = true; }

        /// <summary>The entry at fullPath, relPath being its path under the shared folder.</summary>
        public DVFileItem(string fullPath, string relPath) : this()
        {
            RelPath = relPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            ItemPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            DisplayName = Path.GetFileNameWithoutExtension(fullPath);
            FileSystemInfo info;
            if (Directory.Exists(fullPath))
            {
                Type = DVFileItemType.Folder;
                DisplayName = FileName;
                info = new DirectoryInfo(fullPath);
            }
            else
            {
                Extension = Path.GetExtension(fullPath).ToLowerInvariant();
                // a project (.wfv) is shown as the folder of its queries and reports
                Type = Extension == ".wfv" ? DVFileItemType.WFVFolder : DVFileItemType.File;
                FileSize = new FileInfo(fullPath).Length;
                info = new FileInfo(fullPath);
            }
            IsHidden = (info.Attributes & FileAttributes.Hidden) != 0 || FileName.StartsWith(".");
            ModificationTime = info.LastWriteTime;
            CreationTime = info.CreationTime;
            ReadCalendarDate();
        }

        private void ReadCalendarDate()
        {
            string[] masks = { "yyyyMMdd", "yyyyMM", "yyyy" };
            DVCalendarFileType[] types = { DVCalendarFileType.YYYYMMDD, DVCalendarFileType.YYYYMM, DVCalendarFileType.YYYY };
            string name = Type == DVFileItemType.Folder ? FileName : DisplayName;
            for (int i = 0; i < masks.Length; i++)
            {
                DateTime date;
                if (name.Length == masks[i].Length && DateTime.TryParseExact(name, masks[i], CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    CalendarFileType = types[i];
                    CalendarDateTime = date;
                    return;
                }
            }
        }

        public DVFileItemType Type { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public string DisplayName { get; set; }
        /// <summary>A name to show instead of DisplayName; null when there is none.</summary>
        public string NameOut { get; set; }
        public string Description { get; set; }
        /// <summary>The path under the shared folder, with '/'.</summary>
        public string RelPath { get; set; }
        /// <summary>The full path on disk.</summary>
        public string ItemPath { get; set; }
        /// <summary>A link to use instead of the portal's own; null when there is none.</summary>
        public string URL { get; set; }
        public bool IsHidden { get; set; }
        public bool IsValid { get; set; }
        public long FileSize { get; set; }
        public DateTime ModificationTime { get; set; }
        public DateTime CreationTime { get; set; }
        public DVCalendarFileType CalendarFileType { get; set; }
        public DateTime CalendarDateTime { get; set; }
        /// <summary>The text of the name before and after its date (the series a dated file belongs to).</summary>
        public string Prefix { get; set; } = string.Empty;
        public string Suffix { get; set; } = string.Empty;
        /// <summary>The content of a folder, once loaded.</summary>
        public DVFileItemList Items { get; private set; }
    }

    [Serializable]
    public class DVGroupFolderItem : DVFileItem { }

    [Serializable]
    public class DVFileItemList : List<DVFileItem>
    {
        /// <summary>The dated files of the list belong to more than one series (prefix and suffix).</summary>
        public bool IsCalendarFolderMultiFiles
        {
            get { return FindAll(f => f.CalendarFileType != DVCalendarFileType.None).Select(f => f.Prefix + "\0" + f.Suffix).Distinct().Count() > 1; }
        }
    }
}
