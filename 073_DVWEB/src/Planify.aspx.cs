/*
 * Entry page for task and schedule planning. Page_PreInit checks the licence and permissions, the
 * first GET builds a two-entry navbar and the page title, and OnPreRender hides each link the user
 * may not use before the page renders. The import button sends the user to ImportTasks.aspx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DVBLL;
using DVWEB;
using Resources;
using DVWEB.DWMenuItems;

using ZalviRo.Web.UI.Controls;

public partial class DVWEB_Tasks_Planify : System.Web.UI.Page
{
	protected void Page_PreInit(object sender, EventArgs e)
	{
		// Because && binds tighter than ||, the request is refused when there is no licence, or
		// when the user can create neither tasks nor schedules; a user who can only create
		// schedules gets in.
		if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateTask && !DWState.DVUser.CanCreateSchedule)
			throw new HttpException(403, Resources.Resources.PageForbidden);

		Page.Theme = DWCookie.Theme;
	}

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}

	protected void Page_Load(object sender, System.EventArgs e)
	{
		if (IsPostBack)
			return;

		//Modify pages access by V Web menu and navbar
		DWState.NavMenuState = DVNavMenuState.Planify;

		//create the navbar
		IEnumerable<h<String, String, String>> navEntities =
			from lnk in new List<MenuLink> { DWState.GetHomeRootLink(""), DWState.GetCurrentNavMenuSectionLink("") }
			select new h<String, String, String>(lnk.Text, lnk.URL, lnk.target);

		ctrlNavBar.DataSource = navEntities;
		ctrlNavBar.DataBind();

		//initialize the page title
		this.Page.Title = DWDisplay.BuildPageTitle(navEntities.Last().Text);
	}

	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);

		//cannot use databind because it also changes the enabled property, so we manually do it in each control
		if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateSchedule)
		{
			ASchedules.Visible = false;
		}

		if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateTask)
		{
			ATasks.Visible = false;
		}

		// The import button is shown only to administrators, while the other links depend on the
		// licence and on the create rights.
		butImport.Visible = DWState.DVUser.IsAdministrator;
	}

	protected void ImportTasks(Object sender, System.EventArgs e)
	{
		Response.Redirect("ImportTasks.aspx");
	}
}
