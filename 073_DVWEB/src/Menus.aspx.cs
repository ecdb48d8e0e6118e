/*
 * Lists the user's menus in a paged grid, keeping the list in DWState.GridItems and rebuilding it
 * on the first request or whenever the stored list no longer corresponds to the request. On the
 * first request it also binds a two-entry breadcrumb and sets the title. A hidden field lets the
 * client change the grid page size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalviRo.Web.UI.Controls;
using DVWEB;

public partial class DVWEB_Menus_Menus : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        var gridItems = DWState.GridItems;

        // The page size is reset to the global default each time the list is rebuilt, including on
        // postbacks with a stale list.
        if (!IsPostBack || gridItems == null || !gridItems.IsCorresponding(Context))
        {
            DWState.NavMenuState = DVNavMenuState.Browse;
            gridItems = DWMenuItems.GetMenus(Context, DWState.DVUser);
            DWState.GridItems = gridItems;
            gridMenuItems.PageSize = Global.GridPageSize;
            gridMenuItems.DataBind();
        }

        if (!IsPostBack)
        {
            var leftSubSections = new List<DWMenuItems.MenuLink>
            {
                DWState.GetHomeRootLink(""),
                DWState.GetCurrentNavMenuSectionLink("")
            };

            var lnks = leftSubSections.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
            ctrlNavBar.DataSource = lnks;
            ctrlNavBar.DataBind();
            // The title uses the current-section link, which is the last of the two entries.
            Page.Title = DWDisplay.BuildPageTitle(lnks.Last().Text);
        }
    }

    protected DVBLL.DVMenuList Menus
    {
        get
        {
            return DWState.DVUser.DVMenus;
        }
    }

    protected void Refresh_Click(object sender, EventArgs e)
    {

    }

    protected void SetMenusPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int pageSize;
            // This page applies the client's page size without checking the global auto-resize
            // setting.
            if (int.TryParse(hidMenusPageSize.Value, out pageSize) &&
                pageSize != gridMenuItems.PageSize)
            {
                gridMenuItems.PageSize = pageSize;
            }
        }
        catch (Exception)
        {
            // can be ignored
        }
    }

}
