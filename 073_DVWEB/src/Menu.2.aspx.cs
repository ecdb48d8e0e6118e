/*
 * Code-behind for a page that lists a menu's items in a paged grid. Page_Load rebuilds the grid
 * list through LoadGridMenuItems on first display, or when the list cached in DWState.GridItems is
 * missing or no longer matches the request. On first load only, it binds a three-link navigation
 * bar (home, current section, menu) and sets the title from the last link. Row binding applies
 * each link's image and target, and a postback handler changes the grid page size from a hidden
 * field.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using DVWEB;
using DVBLL;
using ZalviRo.Configuration;
using DVDOC;
using Newtonsoft.Json;





using System.Data.SqlClient;


public partial class DVWEB_Menus_Menu : System.Web.UI.Page
{
    #region Page events handler
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Page.Theme can only be assigned during PreInit; the theme comes from the user's cookie.
        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        // Culture is set up by DWWebInfo before the base implementation runs.
        DVWEB.DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        DVWEB.DWMenuItems.MenuLinkList gridMenuItems = DVWEB.DWState.GridItems;

        // On postbacks the grid is rebuilt only when the cached list is stale. A first load passes
        // true so that shared folders are reloaded too.
        if (!IsPostBack || gridMenuItems == null || !gridMenuItems.IsCorresponding(Context))
        {
            // Navigation mode returns to Browse whenever the grid list is rebuilt.
            DVWEB.DWState.NavMenuState = DVWEB.DVNavMenuState.Browse;
            LoadGridMenuItems(!IsPostBack);
        }

        if (IsPostBack)
        {
            // The navigation bar and title are built only on the first request.
            return;
        }

        var folderOwnerMenu = this.MenuItemFolder;
        List<DWMenuItems.MenuLink> items = new List<DWMenuItems.MenuLink>();
        items.Add(DWState.GetHomeRootLink());
        items.Add(DWState.GetCurrentNavMenuSectionLink());
        items.Add(DWMenuItems.GetMenuLink(folderOwnerMenu));
        var result = from lnk in items
                     select new { text = lnk.Text, url = lnk.URL, target = lnk.target };
        ctrlNavBar.DataSource = result;
        ctrlNavBar.DataBind();

        // Last() is the menu link added third, so the title names the current menu.
        this.Page.Title = DVWEB.DWDisplay.BuildPageTitle(result.Last().text);
    }

    #endregion
    protected void LoadGridMenuItems(bool bReloadSharedFolders)
    {
        DVBLL.DVUser CurUser = DVWEB.DWState.DVUser;

        // GetMenuItem fills these by ref. Only Menu is used here, and no item id or file path is
        // passed.
        DVBLL.DVMenu Menu = null;
        DVBLL.DVMenuSharedFolderItem MenuFolder = null;
        DVBLL.DVMenuItem MenuItem = null;
        DVBLL.DVFileItem fileItem = null;
        DVBLL.DVFileItem dateFolderItem = null;
        DVBLL.DVMenuItem menuItem = null;

        // Get DVMenu from CurUser.
        DVWEB.DWDisplay.GetMenuItem(CurUser, CurUser.DVMenus, this.MenuID, null, null, "", null, null, bReloadSharedFolders, ref Menu, ref MenuFolder, ref MenuItem, ref fileItem, ref dateFolderItem, ref menuItem);

        
        DVWEB.DWMenuItems.MenuLinkList items = DVWEB.DWMenuItems.GetMenuItems(this.Context, Menu);
        // Stored in session state so that later postbacks can test IsCorresponding against their
        // request.
        DVWEB.DWState.GridItems = items;
        gridMenuItems.PageSize = DVWEB.Global.GridPageSize;
        
        gridMenuItems.DataBind();

        //test if the menu presents an error
        if (Menu.LoadingError != null)
        {
            // The loading error text is appended after the formatted resource message that names
            // the menu description.
            labMenuError.Text = string.Format(Resources.Resources.Error_Menu_Loading, Menu.Description) + Menu.LoadingError;
        }
    }
    protected DVBLL.DVMenu MenuItemFolder
    {
        get
        {
            var MenuID = this.MenuID;
            DVMenu oMenu = DWState.DVUser.GetMenu(MenuID);
            return oMenu;
        }
    }
    /// <summary>
    /// returns the menu alias given in request query string
    /// </summary>
    protected string MenuID { get { return DVBLL.DVQS.GetMenuAlias(Request.QueryString); } }

    protected void gridMenuItems_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Only rows with a MenuItemLink control are styled. The target assignment casts that
            // control to HyperLink.
            WebControl item = (WebControl)e.Row.FindControl("MenuItemLink");

            if (item != null)
            {
                DVWEB.DWMenuItems.MenuLink mi = ((DVWEB.DWMenuItems.MenuLink)e.Row.DataItem);
                if (!string.IsNullOrEmpty(mi.ImageUrl))
                {
                    item.Style.Add("background-image", mi.ImageUrl);
                }
                if (!string.IsNullOrEmpty(mi.target))
                {
                    ((HyperLink)item).Target = mi.target;
                }
            }
        }

    }

    protected void SetMenuPageSize_Click(object sender, System.EventArgs e)
    {
        try
        {
            int newPageSize;
            // A non-numeric hidden field value leaves the page size as it was, and a size equal to
            // the current one is not reassigned.
            if (int.TryParse(this.hidMenuPageSize.Value, out newPageSize))
            {
                if (this.gridMenuItems.PageSize != newPageSize)
                {
                    this.gridMenuItems.PageSize = newPageSize;
                }
            }

        }
        catch (System.Exception)
        {

        }
    }

}
