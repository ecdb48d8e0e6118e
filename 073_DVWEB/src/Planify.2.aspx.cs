/*
 * Landing page of the planning section, open only with the scheduled-task licence and the right to
 * create tasks or schedules. The first load builds a two-link breadcrumb and the page title. Each
 * render hides the schedule or task entry the user cannot create, and shows the import button,
 * which leads to ImportTasks.aspx, only to administrators.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DVWEB;
using static DVWEB.DWMenuItems;
using System.Collections.Generic;
using Resources;
using System.Linq;


using DVBLL;


public partial class DVWEB_Tasks_Planify : System.Web.UI.Page
{

    #region override Methods

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // Either creation right is enough to enter; which links appear is decided later in
        // OnPreRender.
        if (!Global.IsLicenceScheduledTasks || (!DWState.DVUser.CanCreateSchedule && !DWState.DVUser.CanCreateTask))
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    #endregion

    #region Events Handlers

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (IsPostBack)
        {
            return;
        }

        DWState.NavMenuState = DVWEB.DVNavMenuState.Planify;

        List<MenuLink> lm = new List<MenuLink>();
        lm.Add(DWState.GetHomeRootLink(""));
        lm.Add(DWState.GetCurrentNavMenuSectionLink(""));

        var NavPath = lm.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });

        ctrlNavBar.DataSource = NavPath;
        ctrlNavBar.DataBind();
        // The title comes from the last breadcrumb entry, the current section.
        Page.Title = DWDisplay.BuildPageTitle(NavPath.Last().Text);


    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        // Runs on every request, postbacks included, unlike the breadcrumb set-up that Page_Load
        // skips on postback.
        if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateSchedule)
        {
            ASchedules.Visible = false;
        }

        if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateTask)
        {
            ATasks.Visible = false;
        }

        butImport.Visible = DWState.DVUser.IsAdministrator;
    }

    #endregion

    #region Control Handlers
    
    protected void ImportTasks(System.Object sender, System.EventArgs e)
    {
        Response.Redirect("ImportTasks.aspx");
    }
    #endregion
}
