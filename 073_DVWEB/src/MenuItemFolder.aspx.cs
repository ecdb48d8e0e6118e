/*
 * Shows a menu folder item as a paged grid of its child menu items, with a breadcrumb bar built
 * from the menu path. The grid list is cached in DWState.GridItems and rebuilt by
 * LoadGridMenuItems when it is absent or stale. Breadcrumbs and the title are built only on the
 * first request. Menu and item come from the query string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DVBLL;
using DVWEB;
using DVBLL.DVBLL_Global;

public partial class DVWEB_Menus_MenuItemFolder : System.Web.UI.Page
{
    /// <summary>
    /// The theme can only be set during PreInit.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    protected void Page_Load(Object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            // On postbacks the session check runs before the cached grid list is read.
            Global.ManageNewSession(Session, Response);
        }

        DWMenuItems.MenuLinkList gridfileitems = DWState.GridItems;
        // The list is rebuilt on the first request, or when the session's cached list is missing
        // or does not match the current context.
        if (!IsPostBack || gridfileitems == null || !(gridfileitems.IsCorresponding(Context)))
        {
            DWState.NavMenuState = DVNavMenuState.Browse;
            LoadGridMenuItems(!IsPostBack);
        }

        if (IsPostBack)
        {
            return;
        }
        
		string MenuID = this.MenuID;
        DVMenu Menu = DWState.DVUser.GetMenu(MenuID);

        // The crumbs are home, the navigation section, the menu, then each item on the path. Union
        // drops duplicate crumbs by value. Typing the result as dynamic lets Last().Text resolve
        // at run time.
        IEnumerable<dynamic> returnSource = new List<DWMenuItems.MenuLink>{DWState.GetHomeRootLink(), DWState.GetCurrentNavMenuSectionLink(), DWMenuItems.GetMenuLink(Menu) }
            .Select(lnk => new { Text = lnk.Text, Url = lnk.URL, target = lnk.target })
            .Union(MenuItemPath.Select(
                itm => new { item = itm, link = DWMenuItems.GetMenuItemLink(Menu, itm) }
                ).Select(a => new { Text = a.link.Text, Url = a.link.URL, target = a.link.target })
            );

        ctrlNavBar.DataSource = returnSource;
        ctrlNavBar.DataBind();

        Page.Title = DWDisplay.BuildPageTitle(returnSource.Last().Text);
	}
    /// <summary>
    /// Resolves the folder item with no relative path, records the access when found, and caches
    /// its child links. The resolved item is cast to DVMenuFolderItem, so any other item type
    /// throws here.
    /// </summary>
    protected void LoadGridMenuItems(bool bReloadSharedFolders)
    {
        DVUser User = DWState.DVUser;
        DVMenu dvmenu = null; DVMenuSharedFolderItem sharedFolder = null;
        DVMenuItem folderitem = null;
        DVFileItem fileitem = null, itemcontainer = null;
        DVMenuItem refSharedFolderItem = null;
        DWDisplay.GetMenuItem(User, User.DVMenus,
            MenuID, MenuItemID, null, "", null, null, bReloadSharedFolders,
            ref dvmenu, ref sharedFolder, ref folderitem, ref fileitem, ref itemcontainer, ref refSharedFolderItem);

            if (folderitem != null)
                DVLeo.SendLeoMenuItemAccess(new DVLeoItemAccessParam
                {
                    Time = DateTime.Now,
                    User = DWState.DVUser.User,
                    IP = DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                    CnxID = DWState.LeoCnxID,
                    MenuID = MenuID,
                    MenuItemID = MenuItemID,
                    MenuItemPath = folderitem.ItemPath,
                    MenuItemName = folderitem.Text,
                    MenuItemType = "Folder",
                    Url = Context.Request.Url.OriginalString
                });

		DWState.GridItems = DWMenuItems.GetMenuItems(Context, dvmenu, (DVMenuFolderItem)folderitem);
        // The page size is reset to the global default on every rebuild, overriding any
        // auto-resized size.
        gridMenuItems.PageSize = Global.GridPageSize;
        this.gridMenuItems.DataBind();
    }
    protected List<DVBLL.DVMenuItem> MenuItemPath
    {
        get
        {
            string MenuID = this.MenuID;
            long menuitemID = Int64.Parse(MenuItemID);
            return DWState.DVUser.GetMenu(MenuID).GetMenuItemPath(menuitemID);
        }
    }
    /// <summary>
    /// The cast throws if the item is not a folder.
    /// </summary>
    protected DVMenuFolderItem MenuItemFolder
    {
        get
        {
            string MenuID = this.MenuID;
            long menuitemID = Int64.Parse(MenuItemID);
            return (DVMenuFolderItem) DWState.DVUser.GetMenu(MenuID).GetMenuItem(menuitemID);
        }
    }

    protected string MenuID
    {
        get { return DVQS.GetMenuAlias(Request.QueryString); }
    }
    protected string MenuItemID
    {
        get { return DVQS.GetMenuItemId(Request.QueryString); }
    }
    /// <summary>
    /// Each link row gets its icon as an inline background image and its link target, but only when
    /// those values are set.
    /// </summary>
    protected void gridMenuItems_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            WebControl lnkMenu = e.Row.FindControl("MenuItemLink") as WebControl;
            if (lnkMenu != null)
            {
                DVWEB.DWMenuItems.MenuLink lnk = (DVWEB.DWMenuItems.MenuLink)e.Row.DataItem;
                if (!String.IsNullOrEmpty(lnk.ImageUrl))
                {
                    lnkMenu.Style.Add("background-image", lnk.ImageUrl);
                }
                if (!String.IsNullOrEmpty(lnk.target))
                {
                    ((HyperLink)lnkMenu).Target = lnk.target;
                }
            }
        }
    }

    protected void SetGridViewPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int newPageSize;
            // The client-computed page size applies only when auto-resize is enabled, the value
            // parses and it differs from the current size. Errors are ignored.
            if (DVWEB.Global.AutoResizeGridPageSize && Int32.TryParse(hidGridViewPageSize.Value, out newPageSize) && newPageSize != gridMenuItems.PageSize)
            {
                gridMenuItems.PageSize = newPageSize;
            }
        }
        catch (Exception)
        { }
    }
}
