using System;
using System.IO;
using System.Linq;

namespace DVWEB
{
    /// <summary>The settings of the menus, shared folders and short URLs (appSettings, else these defaults).</summary>
    public partial class Global
    {
        /// <summary>The short URLs given out by ShowParameters and answered by /ShortUrl.ashx.</summary>
        public static readonly TempShortUrlCache TempShortUrlCache = new TempShortUrlCache();

        /// <summary>Seconds a workspace transfer key (_GWFV_/_SWFV_...) stays valid.</summary>
        public static int WFVTransferAllowedTime { get { return GetInt("WFVTransferAllowedTime", 60); } }

        /// <summary>The engine's working folders ('|' separated, may hold %variables%).</summary>
        public static string RENRINOWorkingFolder { get { return GetAppSettingValue("RENRINOWorkingFolder", string.Empty); } }

        /// <summary>The extensions ('|' separated, with their dot) a shared folder takes by upload; "*" takes any.</summary>
        public static string AllowDragDropFileExtensions
        {
            get { return GetAppSettingValue("AllowDragDropFileExtensions", ".pdf|.txt|.csv|.xls|.xlsx|.doc|.docx|.ppt|.pptx|.png|.jpg|.gif|.zip|.wfv"); }
        }

        public static bool IsDragDropFileAllowed(string fileName)
        {
            string extension = Path.GetExtension(fileName ?? string.Empty);
            return AllowDragDropFileExtensions.Split('|').Select(e => e.Trim()).Any(e =>
                e == "*" || (e.Length > 0 && extension.Length > 0 && string.Equals(e.TrimStart('*'), extension, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
