/*
 * Favorites page that lists the user's home page items and lets client script save changes. On
 * first load it enables page methods on the master's ScriptManager, binds the nav bar to a single
 * home link and binds the repeater to the home page item table. rptFavorites_ItemDataBound then
 * decorates each item's thumbnail panel. A postback only runs Global.ManageNewSession.
 * SaveFavorites is a static page method that passes the client's items to
 * DWHomePageItems.UpdateHomePageItems.
 */
using DVBLL;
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
using System.Security.Cryptography;

using Newtonsoft.Json;

using DVWEB;

using ControlDV = ZalviRo.Web.UI.Controls.ImpStyleSheet;


public partial class DVWEB_Favorites : System.Web.UI.Page
{
    public bool IsHandledDevice
    {
        get
        {
            // Re-evaluates the request's user agent on every read; nothing is cached.
            return DVWEB.Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);
        }
    }
    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        // Theme must be assigned in PreInit to take effect.
        this.Page.Theme = DWCookie.Theme;
        this.Page.Title = DWDisplay.BuildPageTitle(Resources.Resources.PARAMETERS_Favorites);
    }
    protected override void InitializeCulture()
    {
        DVWEB.DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected string ProductInfoStyle
    {
        get
        {
            // Inline CSS hiding the product info when the home page display setting is off, and an
            // empty string otherwise.
            if (!DWCookie.DisplayHomePage)
            {
                return "display:none;";
            }
            return "";
        }
    }


    /// <summary>
    /// This method should be called when user uses the madalDialog close button
    /// Unfortunatly when Cancel button is used, we can't prevent that call !
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void SaveFavorites(JSHomePageItem[] favorites)
    {
        // Reachable from client script only because Page_Load sets EnablePageMethods; the items
        // arrive deserialized from the request JSON.
        DWHomePageItems.UpdateHomePageItems(favorites);
    }

    protected void rptFavorites_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        DataRowView row = e.Item.DataItem as DataRowView;
        // Header, footer and separator items have no data row, so they are skipped.
        if (row != null)
        {
            // Manage the panel thumbnail div
            WebControl favoriteThumbnail = (WebControl)e.Item.FindControl("panFavoriteThumbnail");
            if (favoriteThumbnail != null)
            {
                DVUser currentUser = DWState.DVUser;
                string hostname = this.Request.Url.Host;
                string thumbnailUrl = DWHomePageItems.GetThumbnailUrl(row.Row);

                // Appends to the existing class text without adding a separator.
                favoriteThumbnail.CssClass += DWHomePageItems.GetThumbnailCssClass(currentUser, row.Row, hostname);

                // With a URL such as "/img/a.png", the panel gets style
                // background-image:url(/img/a.png) and the same URL in a custom attribute; an
                // empty URL adds neither.
                if (!string.IsNullOrEmpty(thumbnailUrl))
                {
                    favoriteThumbnail.Style.Add("background-image", "url(" + thumbnailUrl + ")");
                    favoriteThumbnail.Attributes.Add("zalviro-image", thumbnailUrl);
                }
            }
        }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Postbacks skip all rebinding, so controls rely on their saved state.
        if (IsPostBack)
        {
            DVWEB.Global.ManageNewSession(Session, Response);
            return;
        }

        // Page methods must be enabled for SaveFavorites to be callable from the browser.
        var objScriptManager = (ScriptManager)Master.FindControl("ScriptManager1");
        objScriptManager.EnablePageMethods = true;

        var menuLinks = new List<DWMenuItems.MenuLink>();
        menuLinks.Add(DWState.GetHomeRootLink(""));

        // Projects each link to Text, URL and target, the fields the nav bar binds to.
        var dataSource = menuLinks.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
        this.ctrlNavBar.DataSource = dataSource;
        this.ctrlNavBar.DataBind();

        DataTable dtFavorites = DWHomePageItems.GetHomePageItems();
        this.rptFavorites.DataSource = dtFavorites;
        this.rptFavorites.DataBind();
    }

    protected string FavoriteToDisplay = "";
}
