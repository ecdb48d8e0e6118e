/*
 * Bundles a system path with its DVFileItem and DVMenuSharedFolderItem in one value; the internal
 * constructor sets all three fields.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Diagnostics.CodeAnalysis;

using DVBLL;
using ZalviRo.Data;

namespace DVWEB
{
    struct structFileItem
    {
        internal string systemPath;
		internal DVFileItem dvFileItem;
		internal DVMenuSharedFolderItem dvSharedFolder;

		internal structFileItem(string _systemPath, DVFileItem _dvFileItem, DVMenuSharedFolderItem _dvSharedFolder)
        {
            systemPath = _systemPath;
			dvSharedFolder = _dvSharedFolder;
			dvFileItem = _dvFileItem;
        }
    }
}
