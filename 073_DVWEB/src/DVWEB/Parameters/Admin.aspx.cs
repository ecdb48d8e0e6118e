/*
 * Administration page that only users allowed to manage users can open; PreInit answers others
 * with HTTP 403 before anything else runs. On first load it can add a Refresh header from the
 * __ard query value, switches the navigation menu to configure mode and builds the breadcrumbs.
 * The license summary is filled in PreRender, so it is shown on postbacks too. Grid row events set
 * each delete button's image and confirmation text and report delete failures.
 */
using System;
using System.Data;
using System.Linq;

using ZalviRo;
using ZalviRo.Configuration;
using ZalviRo.Data;
using DVBLL;

using Res = Resources;

namespace DVWEB.Parameters
{
  public partial class Admin : System.Web.UI.Page
  {
    protected string LicenseInfo
    {
      get
      {
        int cnt, deviceCnt, conCnt, devideConCnt;
        bool hasClientAccess;
        DVLicense.GetWebPortalInfo(out cnt, out deviceCnt, out conCnt, out devideConCnt, out hasClientAccess);

        // With cnt 5, conCnt 2, deviceCnt 10, devideConCnt 3 and client access, this gives "5 / 2
        // CAL(s)<br/>10 / 3 Concurrent(s) (AllowClientAccess)<br/>".
        return string.Format("{0} / {1} CAL(s)<br/>{2} / {3} Concurrent(s) {4}<br/>", cnt, conCnt, deviceCnt, devideConCnt, hasClientAccess ? "(AllowClientAccess)" : "");
      }
    }
    protected void Page_PreInit(object sender, EventArgs e)
    {
      // Checked before the theme is set, so a forbidden user gets no page processing at all.
      if (!DWState.DVUser.CanManageUsers)
        throw new System.Web.HttpException(403, Res.Resources.PageForbidden);

      Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
      DWWebInfo.InitializeCulture();
      base.InitializeCulture();
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
      // User parameters menu item, in parameters menu
      return new DWMenuItems.MenuLink { URL = Request.Url.AbsolutePath, Text = Res.Resources.PARAMETERS_Connected_Users, target = "_self" };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      // Is this a new authentication request (if SSO authentication is enabled)
      if (IsPostBack)
      {
        Global.ManageNewSession(Session, Response);
        // Postbacks stop here; the breadcrumbs and refresh header are only set on first load.
        return;
      }
      else
      {
        int duration;
        if (int.TryParse(Request.QueryString["__ard"], out duration))
        {
          // Don't reload too often
          duration = Math.Max(duration, 3);
          // A value below 3, e.g. 1 or -5, is raised to 3, so the browser reloads at most every 3
          // seconds.
          Response.AppendHeader("Refresh", duration.ToString());
        }
      }

      DVUser dvUser = DWState.DVUser;
      DWState.NavMenuState = DVNavMenuState.Configure;

      var pLinks = new[] { DWState.GetHomeRootLink(), 
                           DWState.GetCurrentNavMenuSectionLink(),
                           GetCurrentPageLink() }
                  .Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
      ctrlNavBar.DataSource = pLinks;
      ctrlNavBar.DataBind();

      Page.Title = DWDisplay.BuildPageTitle(pLinks.Last().Text);
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      // Set in PreRender because Page_Load returns early on postbacks.
      labLicenseInfo.Text = LicenseInfo;
    }

    protected void gridDWUsers_RowCreated(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
    {
      // Header, footer and pager rows have no delete button.
      if (e.Row.RowType != System.Web.UI.WebControls.DataControlRowType.DataRow)
        return;

      // The first cell must contain an ImageButton with id imaDelete.
      var imaDelete = (System.Web.UI.WebControls.ImageButton)e.Row.Cells[0].FindControl("imaDelete");
      imaDelete.ImageUrl = String.Format("~/App_Themes/{0}/Images/dustbin.png", DWCookie.Theme);

      // Confirm unactivation of static IP: (CAL)
      if (e.Row.DataItem != null)
      {
        string user = ((System.Data.DataRowView)e.Row.DataItem).Row[0].ToString();
        // A first-column value of "CAL" asks to confirm deactivating a static IP; any other value
        // asks to confirm disconnecting the user.
        imaDelete.OnClientClick = String.Format("return confirm('{0}');", user == "CAL" ? Res.Parameters.ConfirmUnactiveIP : Res.Parameters.ConfirmDisconnectUser);
      }
    }

    protected void gridDWUsers_RowDeleted(object sender, System.Web.UI.WebControls.GridViewDeletedEventArgs e)
    {
      // If the object's delete operation completed successfully, the Exception property
      // is set to a null reference. Check for the exception, and rebind the GridView.
      if (e.Exception != null)
      {
        // Marking the exception handled stops it from propagating; the inner message is
        // HTML-encoded before display.
        e.ExceptionHandled = true;
        labError.Text = System.Web.HttpUtility.HtmlEncode(e.Exception.InnerException.Message);
      }
      else
      {
        // Clears an error left by an earlier failed delete.
        labError.Text = string.Empty;
      }
    }
  }
}
