/*
 * Plain data holder that describes one item for the web layer: URL base, query string, display
 * path, name, type, and flags for a read-only file and an existing file.
 */
using System;

namespace DVWEB
{
    public class ItemInfos
    {

        public string UrlBase;
        public string QueryString;
        public string DisplayPath;
        public string ItemName;
        public string ItemType;
        public Boolean ReadOnlyFile;
        public Boolean ExistsFile;

        public ItemInfos() { }

        /// <summary>
        /// Copies the seven arguments in order; the empty constructor instead leaves the strings
        /// null and the flags false.
        /// </summary>
        public ItemInfos(string sUrlBase, string sQueryString, string sDisplayPath, string sItemName, string sItemType, Boolean bReadOnlyFile, Boolean bExistsFile)
        {
            UrlBase = sUrlBase;
            QueryString = sQueryString;
            DisplayPath = sDisplayPath;
            ItemName = sItemName;
            ItemType = sItemType;
            ReadOnlyFile = bReadOnlyFile;
            ExistsFile = bExistsFile;
        }
    }
}
