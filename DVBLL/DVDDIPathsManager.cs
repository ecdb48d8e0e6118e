using System;

namespace DVBLL
{
    /// <summary>
    /// The data-source (DDI) paths a user browses, kept in his session (DWState.GetDDIPathsManagerForBrowsing);
    /// the browsing pages give it its members.
    /// </summary>
    [Serializable]
    public class DVDDIPathsManager
    {
        /// <summary>Whether a browsing connection is open for the alias: none until the DDI drivers come to the site.</summary>
        public bool IsDDDICnxDefined(string alias)
        {
            return false;
        }

        public void OpenDDDICnx(string alias, string user, string pwd)
        {
            throw new NotSupportedException("The DDI drivers are not in the site: no connection can be opened for browsing the alias " + alias);
        }

        /// <summary>The tables under a DDI path of an alias, for the security page's path picker
        /// (Secure.aspx GetDDIPathTables). Browsing needs a DDI connection opened for the alias, which
        /// the DDI drivers give (not yet in the site): until then the page is told so.</summary>
        public System.Collections.Generic.List<DVDDIPathItem> GetDDIPathItems(string alias, string ddiPath)
        {
            throw new NotSupportedException("No DDI connection is open for browsing the alias " + alias);
        }
    }

    /// <summary>One entry (table or folder) under a DDI path.</summary>
    [Serializable]
    public class DVDDIPathItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
