/*
 * Shows one menu's items in a paged grid, with a navigation bar above it. Page_Load rebuilds the
 * item list kept in DWState.GridItems through LoadGridMenuItems, which resolves the menu named by
 * the query string and binds the grid. The navigation bar and page title are bound only on the
 * first request. Each grid row's link is then styled by gridMenuItems_RowDataBound, and
 * SetMenuPageSize_Click applies a page size posted from a hidden field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;

public partial class DVWEB_Menus_Menu : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // ASP.NET only accepts a theme change during PreInit or earlier, so the cookie theme is
        // applied here.
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        // Culture is set up by DWWebInfo before the base call runs.
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        DWMenuItems.MenuLinkList oMenuLinkList = DWState.GridItems;
        // The list is rebuilt on a first request, when the shared state holds none, or when the
        // stored list does not match the current request context. A postback with a matching list
        // keeps it and the grid's current paging.
        if (!this.IsPostBack || (oMenuLinkList == null) || !oMenuLinkList.IsCorresponding(this.Context))
        {
            // Any rebuild puts navigation back into Browse mode.
            DWState.NavMenuState = DVNavMenuState.Browse;
            // Shared folders are reloaded only on a first request, not when a postback merely
            // finds a stale or missing list.
            LoadGridMenuItems(!this.IsPostBack);
            
        }
        if (IsPostBack)
        {
            // On postbacks the navigation bar and title are not rebuilt.
            return;
        }
        
        DVMenu oMenu = MenuItemFolder;
        
        // The links run from home, to the current section, to this menu, so the last one names the
        // menu.
        List<DWMenuItems.MenuLink> oLinks = new List<DWMenuItems.MenuLink> { DWState.GetHomeRootLink(""), DWState.GetCurrentNavMenuSectionLink(""), DWMenuItems.GetMenuLink(oMenu, "") };
        var c = (from lnk in oLinks select new { lnk.Text, lnk.URL, lnk.target });
        ctrlNavBar.DataSource = c;
        ctrlNavBar.DataBind();

        // The title comes from the menu link's text, the last of the three.
        this.Page.Title = DWDisplay.BuildPageTitle(c.Last().Text);
    }

    protected void LoadGridMenuItems(bool bReloadSharedFolders)
    {
        // Recharger le dictionnaire des items du menu
        DVUser oDVUser = DWState.DVUser;
        DVMenu oMenu = null;
        DVMenuSharedFolderItem oSharedItem = null;
        DVMenuItem oItem = null;
        DVFileItem oFileItem = null;
        DVFileItem oFileItem2 = null;
        DVMenuItem oParentItem = null;

        // Only oMenu is used here; the other ref outputs are required by the call's signature.
        DWDisplay.GetMenuItem(oDVUser, oDVUser.DVMenus, MenuID, 
            null, null, "", null, null, 
            bReloadSharedFolders,
            ref oMenu, 
            ref oSharedItem, ref oItem, 
            ref oFileItem, ref oFileItem2, ref oParentItem);

        // Got menu; build the grid items
        DWState.GridItems = DWMenuItems.GetMenuItems(this.Context, oMenu);
        // Each rebuild resets the page size to the global default, replacing any size set through
        // SetMenuPageSize_Click.
        gridMenuItems.PageSize = Global.GridPageSize;
        gridMenuItems.DataBind();

        // Report file loading error
        if (oMenu.LoadingError != null)
        {
            // The localized message is formatted with the menu description, and the loading error
            // text is appended after it.
            labMenuError.Text = string.Format(Resources.Resources.Error_Menu_Loading, oMenu.Description) + oMenu.LoadingError;
        }
        
        
    }
    
    protected DVMenu MenuItemFolder
    {
        get
        {
            String sMenuID = MenuID;

            
            // Looks the menu up again from the query string on every access.
            return DWState.DVUser.GetMenu(sMenuID);
        }
    }


    protected string MenuID
    {
        // The menu alias comes from the request's query string on every read.
        get { return DVQS.GetMenuAlias(Request.QueryString); }
    }

    protected void gridMenuItems_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Rows whose template has no MenuItemLink control are left unchanged.
            WebControl menuItemLink = (WebControl)e.Row.FindControl("MenuItemLink");
            if (menuItemLink != null)
            {
                DWMenuItems.MenuLink menuItem = (DWMenuItems.MenuLink)e.Row.DataItem;

                if (!string.IsNullOrEmpty(menuItem.ImageUrl))
                {
                    // ImageUrl is used as the whole background-image style value.
                    menuItemLink.Style.Add("background-image", menuItem.ImageUrl);
                }

                // The link control is cast to HyperLink only when a target has to be set.
                if (!string.IsNullOrEmpty(menuItem.target))
                {
                    ((HyperLink)menuItemLink).Target = menuItem.target;
                }
            }
        }
    }

    protected void SetMenuPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int pageSize;
            // A value that doesn't parse, or equals the current size, leaves the grid unchanged.
            if (int.TryParse(hidMenuPageSize.Value, out pageSize) && (pageSize != gridMenuItems.PageSize))
            {
                gridMenuItems.PageSize = pageSize;
            }
        }
        catch (Exception) { }
    }
}
