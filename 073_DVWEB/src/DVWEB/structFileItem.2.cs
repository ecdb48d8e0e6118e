using ZalviRo;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZalviRo.DataFormat.Converters;
using DVBLL;

namespace DVWEB
{
    /// <summary>Stores Information about a file system item.</summary>
    internal struct structFileItem
    {
        /// <summary>containing a string containing the full path of a file system item.</summary>
        internal string systemPath;
        /// <summary>Contains items to store into a DVFileItems table.</summary>
        internal DVFileItem dvFileItem;
        /// <summary>Contains items to store into a DVSharedMenu table.</summary>
        internal DVMenuSharedFolderItem dvSharedFolder;

        /// <summary>Assigns parameters to the 3 members of this structure.</summary>
        /// <param name="_systemPath">A string containing the full path of a file system item.</param>
        /// <param name="_dvFileItem">An DVFileItem that contains items to store into a DVFileItems table.</param>
        /// <param name="_dvSharedFolder">An DVMenuSharedFolderItem that contains items to store into a DVSharedMenu table.</param>
        internal structFileItem(string _systemPath, DVFileItem _dvFileItem, DVMenuSharedFolderItem _dvSharedFolder)
        {
            // The members are only assigned here. Nothing in this type checks a path or item for
            // null.
            this.systemPath = _systemPath;
            this.dvSharedFolder = _dvSharedFolder;
            this.dvFileItem = _dvFileItem;
        }
    }
}
