/*
 * Page that lists the user's home-page items in a repeater and lets client script save changes
 * through the SaveFavorites page method. On first load it enables page methods on the master's
 * ScriptManager1, then binds a one-entry breadcrumb and the items table. On postback it only runs
 * the session check and returns. Each bound row gets a thumbnail CSS class and, when it has a
 * thumbnail URL, a background image.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.Web.UI;

using DVBLL;
using ZalviRo;
using ZalviRo.Core;

using DVWEB;

public partial class DVWEB_Favorites : System.Web.UI.Page
{
    protected string FavoriteToDisplay = string.Empty;

    public bool IsHandledDevice
    {
        get { return Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]); }
    }

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
        Page.Title = DWDisplay.BuildPageTitle(Resources.Resources.PARAMETERS_Favorites);
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    /// <summary>
    /// Returns an inline style that hides the product info block when the cookie turns the home
    /// page display off; an empty string leaves it shown.
    /// </summary>
    protected string ProductInfoStyle
    {
        get
        {
            if (!DWCookie.DisplayHomePage)
                return "display:none;";
            return "";
        }
    }

    /// <summary>
    /// Static page method called from client script; the array is passed straight to
    /// DWHomePageItems.UpdateHomePageItems.
    /// </summary>
    [System.Web.Services.WebMethod()]
    public static void SaveFavorites(JSHomePageItem[] favorites) {
        DWHomePageItems.UpdateHomePageItems(favorites);
        return;
    }

    protected void rptFavorites_ItemDataBound(Object sender, RepeaterItemEventArgs e) {
        // Header, footer and separator items have no DataItem, so the as-cast gives null and they
        // are skipped.
        DataRowView rowView = e.Item.DataItem as DataRowView;
        if (rowView == null) return;
        WebControl panFavoriteThumbnail = (WebControl)e.Item.FindControl("panFavoriteThumbnail");
        if (panFavoriteThumbnail == null) return;

        DVUser dvUser = DWState.DVUser;
        string url = this.Request.Url.Host;
        string thumbnail = DWHomePageItems.GetThumbnailUrl(rowView.Row);

        // The class returned for this user, row and request host is appended to the class the
        // template already set.
        panFavoriteThumbnail.CssClass += DWHomePageItems.GetThumbnailCssClass(dvUser, rowView.Row, url);

        if (!string.IsNullOrEmpty(thumbnail))
        {
            panFavoriteThumbnail.Style.Add("background-image", "url(" + thumbnail + ")");
            // The thumbnail URL is also kept in a zalviro-image attribute next to the CSS
            // background.
            panFavoriteThumbnail.Attributes.Add("zalviro-image", thumbnail);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            // Postbacks stop after the session check, so the nav bar and repeater are not rebound.
            Global.ManageNewSession(Session, Response);
            return;
        }

        ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

        var menutitles = (new List<DWMenuItems.MenuLink> { DWState.GetHomeRootLink("") })
            .Select(lnk => new { lnk.Text, lnk.URL, lnk.target });

        ctrlNavBar.DataSource = menutitles;
        ctrlNavBar.DataBind();

        DataTable dataTableFavorites = DWHomePageItems.GetHomePageItems();
        rptFavorites.DataSource = dataTableFavorites;
        rptFavorites.DataBind();
    }
}
