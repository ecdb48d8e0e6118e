/*
 * Plain data holder for browse settings: the mode, the item types and output flags to include, the
 * file extensions, and the shortcut mode.
 */
using System.Collections.Generic;
using ggo.Web.UI.Controls.ImpStyleSheet;

namespace DVWEB
{
    public class BrowseOptions
    {
        public BrowseMode mode;
        public List<BrowseItemType> browseItemType;
        public List<string> browseOutputFlag;
        public List<string> extensionFile;
        public DWShortcutMode shortcutMode;
    }
}
