/*
 * Browses the files of a shared-folder menu item in a grid, resolving the menu, the item and the
 * file path from the query string. On first load, or on a postback whose cached grid items no
 * longer match the request, LoadGridFileItems resolves the current item and sends an access
 * tracking event. It then stores the file list in DWState.GridItems and binds the grid. The first
 * GET also builds a breadcrumb from the menu, the menu item path and the file path. The grid page
 * size comes from settings and can be replaced by a size held in a hidden field.
 */
using ZalviRo;
using ZalviRo.Security;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;

public partial class DVWEB_Menus_WFVFolder :
    System.Web.UI.Page
{
    #region Attributes
    /// <summary>
    /// ASP.NET assigns these fields from the markup controls with matching IDs when the page is
    /// built.
    /// </summary>
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.UpdatePanel upanMenu;
    protected System.Web.UI.WebControls.ObjectDataSource dsMenuItems;
    protected System.Web.UI.WebControls.Button btnGridViewPageSize;
    protected System.Web.UI.WebControls.HiddenField hidGridViewPageSize;
    protected System.Web.UI.WebControls.GridView gridMenuItems;
    #endregion

    #region Page
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // On postback the session is checked first; the grid is then reloaded only when needed.
        if (this.IsPostBack) Global.ManageNewSession(this.Session, this.Response);

        DVBLL.DVMenuItem dvMenuItem = null;

        DWMenuItems.MenuLinkList gi = DWState.GridItems;
        // Reloads when this is the first GET, nothing is cached, or the cached list belongs to
        // another request; a postback for the same folder reuses DWState.GridItems. The argument
        // reloads shared folders only on the first GET.
        if (!this.IsPostBack || gi == null || !gi.IsCorresponding(this.Context))
        {
            DWState.NavMenuState = DVNavMenuState.Browse;
            this.LoadGridFileItems(!this.IsPostBack, ref dvMenuItem);
        }

        // The breadcrumb is built only on the first GET; by this point dvMenuItem has been passed
        // by reference through LoadGridFileItems, which every first GET calls.
        if (this.IsPostBack) return;

        string strMenuID = this.MenuID;
        string strMenuItemID = this.MenuItemID;
        DVBLL.DVMenu dvMenu = DWState.DVUser.GetMenu(strMenuID);

        List<DWMenuItems.MenuLink> linkPath = new List<DWMenuItems.MenuLink>();
        linkPath.Add(DWState.GetHomeRootLink(String.Empty));
        linkPath.Add(DWState.GetCurrentNavMenuSectionLink(String.Empty));
        linkPath.Add(DWMenuItems.GetMenuLink(dvMenu, String.Empty));

        var path = from lnk in linkPath select new { lnk.Text, lnk.URL, lnk.target };

        // Union appends the menu-item levels while dropping entries equal to earlier ones.
        // Anonymous types compare by Text, URL and target, so a level repeating an existing link
        // appears once and order of first occurrence is kept.
        path = path.Union(from itm in this.MenuItemPath
                          let lnk = DWMenuItems.GetMenuItemLink(dvMenu, itm, String.Empty)
                          select new { lnk.Text, lnk.URL, lnk.target });
        // MenuFileItemPath returns null when the item is not a shared folder: no file levels then.
        path = path.Union(from fileItem in this.MenuFileItemPath ?? new List<DVBLL.DVFileItem>()
                          let lnk = DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, fileItem, String.Empty)
                          select new { lnk.Text, lnk.URL, lnk.target });

        ctrlNavBar.DataSource = path;
        ctrlNavBar.DataBind();

        // The last breadcrumb, the deepest file level when there is one, gives the page title.
        this.Page.Title = DWDisplay.BuildPageTitle(path.Last().Text);
    }

    #endregion

    #region Data Handles

    /// <summary>
    /// Resolves, through DWDisplay.GetMenuItem, the menu, shared folder, menu item and file items
    /// named by the query string, and writes the menu item back to the caller by reference.
    /// </summary>
    protected void LoadGridFileItems(bool bReloadSharedFolders, ref DVBLL.DVMenuItem dvMenuItem)
    {
        DVBLL.DVUser dvUser = DWState.DVUser;
        DVBLL.DVMenu dvCurrentMenu = null;
        DVBLL.DVMenuSharedFolderItem dvCurrentSharedFolderItem = null;
        DVBLL.DVFileItem dvCurrentFileItem = null;
        DVBLL.DVFileItem dvCurrentMenuFileItem = null;
        DVBLL.DVMenuItem dvCurrentMenuItem = null;

        DWDisplay.GetMenuItem(dvUser, dvUser.DVMenus, this.MenuID, this.MenuItemID,
            this.FileItemID, this.FileItemType, this.MenuItemType, this.MenuItemName, bReloadSharedFolders, ref dvCurrentMenu,
            ref dvCurrentSharedFolderItem, ref dvMenuItem, ref dvCurrentFileItem, ref dvCurrentMenuFileItem, ref dvCurrentMenuItem);

        // Tracking: send LeoMenuItemAccess event
        if (dvCurrentMenuFileItem != null)
        {
            // Sent only when a menu file item was resolved. It records the time, the user, the
            // client address through the reverse-proxy helper, the connection ID, the item path
            // and name, and the request URL, with type WFVFolder.
            DVBLL.DVLeoItemAccessParam dvAccess = new DVBLL.DVLeoItemAccessParam()
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = this.MenuID,
                MenuItemID = this.MenuItemID, // Identificateur de l'item
                MenuItemPath = dvCurrentMenuFileItem.ItemPath,
                MenuItemName = dvCurrentMenuFileItem.DisplayName,
                MenuItemType = "WFVFolder",
                Url = this.Context.Request.Url.OriginalString
            };
            DVBLL.DVLeo.SendLeoMenuItemAccess(dvAccess);
        }
        // End tracking

        // Assignment is performed in a sub context to force the GridView to be bound.
        {
            // The list is cached in DWState so later postbacks can test it with IsCorresponding;
            // the grid takes the configured page size before binding.
            DWMenuItems.MenuLinkList gridItems = DWMenuItems.GetMenuFileItems(this.Context, dvCurrentMenu, dvCurrentSharedFolderItem, dvCurrentMenuFileItem);
            DWState.GridItems = gridItems;
            this.gridMenuItems.PageSize = Global.GridPageSize;
            this.gridMenuItems.DataBind();
        }
    }

    #endregion Data Handles

    #region Tools

    /// <summary>
    /// Get the menu item path.
    /// </summary>
    /// <see cref="DWState.GetNavPathCtrl"/>
    protected List<DVBLL.DVMenuItem> MenuItemPath
    {
        // Each read parses the query string again and looks the menu up anew. long.Parse throws if
        // the menu item ID is missing or not numeric, as in every accessor below that parses it.
        get
        {
            string strMenuID = this.MenuID;
            string strMenuItemID = this.MenuItemID;
            long itemID = long.Parse(strMenuItemID);
            DVBLL.DVMenu dvMenu = DWState.DVUser.GetMenu(strMenuID);
            return dvMenu.GetMenuItemPath(itemID, this.FileItemID);
        }
    }

    /// <summary>
    /// Get the menu item if the menu item given by the query string is a shared folder.
    /// </summary>
    protected DVBLL.DVMenuSharedFolderItem MenuSharedFolderItem
    {
        get
        {
            string strMenuID = this.MenuID;
            string strMenuItemID = this.MenuItemID;
            long itemID = long.Parse(strMenuItemID);
            DVBLL.DVMenu dvMenu = DWState.DVUser.GetMenu(strMenuID);
            DVBLL.DVMenuItem dvMenuItem = dvMenu.GetMenuItem(itemID, this.FileItemID);
            // Returns null for any item that is not a shared folder, including when no item is
            // found.
            if (dvMenuItem is DVBLL.DVMenuSharedFolderItem)
                return dvMenuItem as DVBLL.DVMenuSharedFolderItem;

            return null;

        }
    }

    protected DVBLL.DVMenuFolderItem MenuItemFolder
    {
        get
        {
            string strMenuID = this.MenuID;
            string strMenuItemID = this.MenuItemID;
            long itemID = long.Parse(strMenuItemID);
            DVBLL.DVMenu dvMenu = DWState.DVUser.GetMenu(strMenuID);
            // The direct cast throws InvalidCastException when the item is not a DVMenuFolderItem,
            // while a null item passes through as null.
            return (DVBLL.DVMenuFolderItem)dvMenu.GetMenuItem(itemID, this.FileItemID);
        }
    }

    /// <summary>
    /// Query-string accessors: each read goes back to DVQS for the current request, so these values
    /// are not cached on the page.
    /// </summary>
    protected string MenuID
    {
        get
        {
            return DVQS.GetMenuAlias(this.Request.QueryString);
        }
    }

    protected string MenuItemID
    {
        get
        {
            return DVQS.GetMenuItemId(this.Request.QueryString);
        }
    }

    protected string MenuItemType
    {
        get
        {
            return DVQS.GetItemType(this.Request.QueryString);
        }
    }

    protected string MenuItemName
    {
        get
        {
            return DVQS.GetItemName(this.Request.QueryString);
        }
    }

    protected string FileItemID
    {
        get
        {
            return DVQS.GetRelativePath(this.Request.QueryString);
        }
    }

    protected string FileItemType
    {
        get
        {
            return DVQS.GetType(this.Request.QueryString);
        }
    }

    protected List<DVBLL.DVFileItem> MenuFileItemPath
    {
        get
        {
            string strMenuID = this.MenuID;
            string strMenuItemID = this.MenuItemID;
            long itemID = long.Parse(strMenuItemID);
            DVBLL.DVMenu dvMenu = DWState.DVUser.GetMenu(strMenuID);
            DVBLL.DVMenuItem dvMenuItem = dvMenu.GetMenuItem(itemID, this.FileItemID);
            if (dvMenuItem is DVBLL.DVMenuSharedFolderItem)
            {
                DVBLL.DVMenuSharedFolderItem dvSharedFolder = dvMenuItem as DVBLL.DVMenuSharedFolderItem;
                string strItemID = this.FileItemID;
                // For a group shared folder the relative path is passed through
                // PathRemoveComponent with index 0 before the lookup; other shared folders use
                // FileItemID unchanged.
                if (dvSharedFolder.IsGroupSharedFolder)
                {
                    strItemID = DVBLL.DVMenuSharedFolderItem.PathRemoveComponent(this.FileItemID, 0);
                }
                return dvSharedFolder.GetMenuItemPath(strItemID, this.MenuItemType, this.MenuItemName, DWState.DVUser);
            }

            // Null tells Page_Load to add no file levels to the breadcrumb.
            return null;
        }
    }

    #endregion

    /// <summary>
    /// Runs on the hidden button's postback. PageSize changes only when auto-resize is enabled and
    /// the hidden field holds an integer different from the current size. For example, "25" with
    /// size 10 gives 25, while "abc" or "10" leaves it at 10.
    /// </summary>
    protected void SetGridViewPageSize_Click(Object sender, EventArgs e)
    {
        try
        {
            // Autosize the grid detail view visible rows with the client browser resolution
            if (Global.AutoResizeGridPageSize)
            {
                int nGridViewHiddenFieldValue;
                if (int.TryParse(hidGridViewPageSize.Value, out nGridViewHiddenFieldValue)
                    && nGridViewHiddenFieldValue != gridMenuItems.PageSize)
                {
                    gridMenuItems.PageSize = nGridViewHiddenFieldValue;
                }
            }
        }
        catch (Exception) { }
    }
}
