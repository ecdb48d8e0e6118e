/*
 * Serves the connected-users administration page. Access is refused with HTTP 403 before any theme
 * is applied unless the current user can manage users. The first GET builds a three-level
 * breadcrumb and an optional auto-refresh header. Every request, postbacks included, renders
 * license usage during pre-render. Grid events give each row a theme-specific delete button with a
 * confirmation chosen by record type, and show delete failures in an error label instead of an
 * error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;
using ZalviRo;

public partial class DVWEB_Parameters_Admin : System.Web.UI.Page
{
    #region Attributes

    /// <summary>
    /// Formats the license counters into HTML, calling DVLicense again on each read. For example,
    /// user count 5, concurrent count 2, CAL limit 10, concurrent limit 4 and client access allowed
    /// give "5 / 10 CAL(s)&lt;br/&gt;2 / 4 Concurrent(s) (AllowClientAccess)&lt;br/&gt;".
    /// </summary>
    protected string LicenseInfo
    {
        get
        {
            int nDWUserCount, nCONCCount, nCALPerCount, nCONCPerCount;
            bool bAllowClientAccess;
            DVLicense.GetWebPortalInfo(out nDWUserCount, out nCONCCount, out nCALPerCount, out nCONCPerCount, out bAllowClientAccess);
            return string.Format("{0} / {1} CAL(s)<br/>{2} / {3} Concurrent(s) {4}<br/>",
                nDWUserCount, nCALPerCount, nCONCCount, nCONCPerCount, (bAllowClientAccess) ? "(AllowClientAccess)" : "");
        }
    }

    #endregion

    #region Page

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // Checked in PreInit so an unauthorized request stops before the theme is set or any
        // control event runs.
        if (!DWState.DVUser.CanManageUsers)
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

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink()
        {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Resources.PARAMETERS_Connected_Users,
            target = "_self",
        };
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (this.IsPostBack)
        {
            Global.ManageNewSession(this.Session, this.Response);
        }
        else
        {

            int wREFRESH;
            // Applies only on the first GET: a numeric __ard query value adds a Refresh header
            // raised to at least 3. So __ard=1 refreshes every 3 seconds and __ard=10 every 10,
            // while a missing or non-numeric value adds no header.
            if (Int32.TryParse(this.Request.QueryString["__ard"], out wREFRESH))
            {
                // Force refresh delay to a minimum of 3 seconds
                wREFRESH = Math.Max(wREFRESH, 3);
                this.Response.AppendHeader("Refresh", wREFRESH.ToString());
            }


            DVUser dvUser = DWState.DVUser;
            DWState.NavMenuState = DVNavMenuState.Configure;

            List<DWMenuItems.MenuLink> linkPath = new List<DWMenuItems.MenuLink>();
            linkPath.Add(DWState.GetHomeRootLink(String.Empty));
            linkPath.Add(DWState.GetCurrentNavMenuSectionLink(String.Empty));
            linkPath.Add(GetCurrentPageLink());

            var path = from lnk in linkPath select new { lnk.Text, lnk.URL, lnk.target };
            ctrlNavBar.DataSource = path;
            ctrlNavBar.DataBind();

            this.Page.Title = DWDisplay.BuildPageTitle(path.Last().Text);
        }

    }

    #endregion

    #region Controls

    /// <summary>
    /// The label is filled after row events such as RowDeleted have run, so a postback that deletes
    /// a row shows the updated counts.
    /// </summary>
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // Display license info
        labLicenseInfo.Text = LicenseInfo;
    }

    protected void gridDWUsers_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            ImageButton imgDelete = (ImageButton)e.Row.Cells[0].FindControl("imaDelete");
            imgDelete.ImageUrl = String.Format("~/App_Themes/{0}/Images/dustbin.png", DWCookie.Theme);
            // DataItem is null when rows are recreated on postback rather than bound, so the
            // confirmation is assigned only during data binding.
            if (e.Row.DataItem != null)
            {
                // The first column holds the record type: "CAL" gets the inactivate-IP
                // confirmation and any other value the disconnect-user one. The server delete
                // proceeds only if the browser confirm returns true.
                string strRecordType = ((System.Data.DataRowView)e.Row.DataItem).Row[0].ToString();
                imgDelete.OnClientClick = String.Format("return confirm('{0}');", strRecordType == "CAL" ? Resources.Parameters.ConfirmUnactiveIP : Resources.Parameters.ConfirmDisconnectUser);
            }
        }
    }

    protected void gridDWUsers_RowDeleted(object sender, GridViewDeletedEventArgs e)
    {
        if (e.Exception != null)
        {
            // Marking the exception handled stops the GridView from rethrowing it. The inner
            // exception's message is shown HTML-encoded, and a successful delete clears any
            // earlier error.
            e.ExceptionHandled = true;
            // AspNetSqlDvProvider should not implement exit code 50000, otherwise note that ex.Message would include
            // the string 50000. Because InnerException is actually an ADODB.COMClass exception...
            labError.Text = HttpUtility.HtmlEncode(e.Exception.InnerException.Message);
        }
        else
        {
            labError.Text = String.Empty;
        }
    }

    #endregion
}
