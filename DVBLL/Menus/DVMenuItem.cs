using System;
using System.Collections.Generic;

namespace DVBLL
{
    /// <summary>An entry of a menu: a folder, a shared folder or an item the engine runs.</summary>
    [Serializable]
    public class DVMenuItem
    {
        public DVMenuItem() { Visible = true; }

        public DVMenuItem(DVMenu menu, int id, string text) : this()
        {
            Menu = menu;
            Id = id;
            Text = text;
        }

        public DVMenu Menu { get; set; }
        public int Id { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
        public string CustomIcon { get; set; }
        public string Alias { get; set; }
        /// <summary>The item's file or folder on disk.</summary>
        public string ItemPath { get; set; }
        public SECHLPSXMenuItemType SECHLPSXItemType { get; set; }
    }

    [Serializable]
    public class DVMenuItemList : List<DVMenuItem> { }

    [Serializable]
    public class DVMenuFolderItem : DVMenuItem
    {
        public DVMenuFolderItem() { MenuItems = new DVMenuItemList(); SECHLPSXItemType = SECHLPSXMenuItemType.Menu; }
        public DVMenuItemList MenuItems { get; private set; }
    }

    [Serializable]
    public class DVMenuURLItem : DVMenuItem
    {
        public DVMenuURLItem() { SECHLPSXItemType = SECHLPSXMenuItemType.URL; }

        public string URL { get; set; }
        public string Target { get; set; }

        /// <summary>
        /// The item's link; a link to the site itself ("/..." path) gets the scheme, host and port
        /// the browser used.
        /// </summary>
        public string BuildSSDOEMURL(string host, int port)
        {
            if (URL == null || !URL.StartsWith("/"))
                return URL;
            return "http://" + host + (port == 80 ? string.Empty : ":" + port) + URL;
        }
    }
}
