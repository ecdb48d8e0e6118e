/*
 * Plain data holder grouping a browse mode, item-type and output-flag lists, file extensions and a
 * shortcut mode.
 */
using System.Collections.Generic;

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
