/*
 * Guards a creation landing page. Pre-init answers 403 unless the reporting licence is on and the
 * user may create dashboards or pivots, then applies the cookie theme. Load shows only the rows
 * for rights the user holds and, on first request, binds a home-plus-section breadcrumb whose last
 * text becomes the page title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Zalviro.Web.UI.Controls.ImpStyleSheet;
using DVBLL;
using DVWEB;

public partial class Create : System.Web.UI.Page
{

    protected void Page_PreInit(object sender, EventArgs e)
    {
        DVUser dvUser = DWState.DVUser;

        if (!Global.IsLicenceReporting || (!dvUser.CanCreateDashboard && !dvUser.CanCreatePivot))
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }

        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //Dashboard creation.
        DVUser dvUser = DWState.DVUser;
        trCreateDashboard.Visible = dvUser.CanCreateDashboard;

        //Pivot Table
        trCreatePivot.Visible = dvUser.CanCreatePivot;

        // Postbacks only run the new-session check, leaving the breadcrumb and title unbound.
        if (IsPostBack)
        {
            Global.ManageNewSession(Session, Response);
            return;
        }

        DWState.NavMenuState = DVNavMenuState.Create;

        List<DWMenuItems.MenuLink> links = new List<DWMenuItems.MenuLink>();
        links.Add(DWState.GetHomeRootLink());
        links.Add(DWState.GetCurrentNavMenuSectionLink());

        var fromList =
            from lnk in links
            select new Tripple<string, string, string>(lnk.Text, lnk.URL, lnk.target);

        ctrlNavBar.DataSource = fromList;
        ctrlNavBar.DataBind();

        this.Page.Title = DWDisplay.BuildPageTitle(fromList.Last().Text);
    }
}
