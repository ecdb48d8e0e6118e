/*
 * Plain data holder for a browse view: top menus, the items along the current path, the current
 * items and the current item's name.
 */
using System.Collections.Generic;

namespace DVWEB
{
    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    public class BrowseInfos
    {
        public List<ZalviRoMenuItem> menus;
        public List<ZalviRoMenuItem> pathItems;
        public List<ZalviRoMenuItem> currItems;
        public string currItemname;
    }
}
