/*
 * Code-behind for a page offering links to create a dashboard or a pivot. Page_PreInit ends the
 * request with HTTP 403 unless reporting is licensed and the user may create at least one of the
 * two, then applies the cookie theme. Page_Load shows only the rows the user may use and, on first
 * load only, binds a two-link navigation bar and titles the page from its last link.
 */
using System;
using System.Data;
using System.Collections.Generic;

using System.Linq;

using System.Security.Principal;

using System.Web;
using System.Web.UI;

using System.Web.UI.HtmlControls;

using System.Web.UI.WebControls;

namespace DVWEB
{
	public class Create : System.Web.UI.Page
	{
		protected NavBarControl ctrlNavBar;

		protected TableRow trCreateDashboard;

		protected HtmlAnchor A3;

		protected Label Label5;

		protected TableRow trCreatePivot;

		protected HtmlAnchor A5;

		protected Label Label6;

		protected void Page_PreInit(object sender, EventArgs e)
		{
			DVBLL.DVUser user = DWState.DVUser;
			if (!Global.IsLicenceReporting || (!user.CanCreateDashboard && !user.CanCreatePivot)) throw new HttpException(403, Resources.Resources.PageForbidden);
			this.Page.Theme = DWCookie.Theme;
		}

		protected override void InitializeCulture()
		{
			DWWebInfo.InitializeCulture();
			base.InitializeCulture();
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			DVBLL.DVUser user = DWState.DVUser;

			trCreateDashboard.Visible = user.CanCreateDashboard;
			trCreatePivot.Visible = user.CanCreatePivot;

			// On postback only the session check runs, so the nav bar and title are built once.
			if (IsPostBack)	{ Global.ManageNewSession(Session, Response); return; }
			DWState.NavMenuState = DVNavMenuState.Create;

			var nav = new List<DWMenuItems.MenuLink>() { DWState.GetHomeRootLink(""), DWState.GetCurrentNavMenuSectionLink("") }.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
			ctrlNavBar.DataSource = nav;
			ctrlNavBar.DataBind();

			this.Page.Title = DWDisplay.BuildPageTitle(nav.Last().Text);
		}
	}
}
