using System;

namespace DVBLL
{
    /// <summary>The dated files of one folder of a shared folder (DVMenuSharedFolderItem.GetXMLContentAsCalendar).</summary>
    [Serializable]
    public class DVCalendarFolderContent
    {
        public DVCalendarFolderContent() { Items = new DVFileItemList(); }

        public string MenuID { get; set; }
        public int MenuItemID { get; set; }
        public string PhysicalPath { get; set; }
        public string RelativePath { get; set; }
        public DVFileItemList Items { get; private set; }
    }
}
