/*
 * Shows the identification page: the signed-in application user with groups and IP, optionally the
 * Windows identity, and a stored Power BI login. PreInit captures the administrator and
 * change-password flags for markup binding. The first GET fills the breadcrumb and identity
 * controls and records in view state whether a Power BI login exists. The apply button uses that
 * flag to add, update or delete the login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.Security;
using ZalviRo;
using DVBLL;
using DVWEB;
using DVWebService;

public partial class Parameters_Identification : System.Web.UI.Page
{
	#region Attributes

	private bool _isAdmin;
	private bool _canChangePassword;

	#endregion

	#region Page

	protected void Page_PreInit(Object sender, EventArgs e)
	{
		this.Page.Theme = DWCookie.Theme;
		this._isAdmin = DWState.DVUser.IsAdministrator;
		// Password change needs both the global setting and the user's own permission.
		this._canChangePassword = Global.ChangePasswordAllowed && DWState.DVUser.CanChangePassword;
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
			Text = Resources.Resources.PARAMETERS_Authentication,
			target = "_self",
		};
	}

	#endregion

	#region Attributes properties for ASP.NET design

	protected bool IsAdmin
	{
		get
		{
			return this._isAdmin;
		}
	}

	protected bool CanChangePassword
	{
		get
		{
			return this._canChangePassword;
		}
	}

	/// <summary>
	/// Kept in view state so the flag found on the first GET is still known when the apply button
	/// posts back. The getter unboxes the stored value, so it expects the key to have been set.
	/// </summary>
	private bool IsPowerBILoginDefined
	{
		get { return (bool)ViewState["_isPowerBILoginDefined"]; }
		set { ViewState["_isPowerBILoginDefined"] = value; }
	}

	#endregion

	#region Controls

	protected void Page_Load(object sender, System.EventArgs e)
    {
        if (this.IsPostBack)
        {
            Global.ManageNewSession(this.Session, this.Response);
        }
        else
        {
            DWState.NavMenuState = DVNavMenuState.Configure;

            List<DWMenuItems.MenuLink> linkPath = new List<DWMenuItems.MenuLink>();
            linkPath.Add(DWState.GetHomeRootLink(String.Empty));
            linkPath.Add(DWState.GetCurrentNavMenuSectionLink(String.Empty));
            linkPath.Add(GetCurrentPageLink());

            var path = from lnk in linkPath select new { lnk.Text, lnk.URL, lnk.target };
            ctrlNavBar.DataSource = path;
            ctrlNavBar.DataBind();

            this.Page.Title = DWDisplay.BuildPageTitle(path.Last().Text);
            // Evaluates data-binding expressions in the page header once the title has been set.
            this.Header.DataBind();

            DVUser dvUser = DWState.DVUser;

            // Identification WIN et DVWEB
            bool bDisplayWindowsInfo;
            // Fills the application and Windows identity labels and group lists, and reports
            // through the out flag whether the Windows panel should show.
            DWWebInfo.InitIdentification(System.Web.HttpContext.Current, dvUser, this.labDVUserName, lbDVGroups, this.labWinUserName, lbWinGroups, this.labIP, out bDisplayWindowsInfo);
            panWinInfo.Visible = bDisplayWindowsInfo;

            // Power BI Pbix Cached Logon
            if (!Global.EnablePBIXFileDisplay)
            {
                panPowerBILogin.Visible = false;
            }
            else
            {
                // A null result means no login is stored. Otherwise the user name shown is the
                // second tab-separated field, so "a\tb" shows "b".
                string strLogin = DVSecurity.GetPowerBILogin(DWState.DVUser.User);
                IsPowerBILoginDefined = (strLogin != null);
                if (IsPowerBILoginDefined)
                {
                    this.txtPBIXUser.Text = strLogin.Split('\t')[1];
                }
            }

        }
    }
	protected void ApplyPowerBILogin_Click(object sender, System.EventArgs e)
	{
		DVUser dvUser = DWState.DVUser;
		// A non-empty user name adds or updates the login depending on whether one is defined.
		if (this.txtPBIXUser.Text != string.Empty)
		{
			if (IsPowerBILoginDefined)
			{
				DVSecurity.UpdateDataSourceLogin("Default Power BI", dvUser.User, "Default Power BI", dvUser.User, txtPBIXUser.Text, txtPBIXPassword.Text);
			}
			else
			{
				DVSecurity.AddDataSourceLogin("Default Power BI", dvUser.User, txtPBIXUser.Text, txtPBIXPassword.Text);
				IsPowerBILoginDefined = true;
			}
		}
		else
		{
			// Remove login/password when User empty
			if (txtPBIXPassword.Text == string.Empty && IsPowerBILoginDefined)
			{
				// Deletion happens only when both fields are empty and a login exists; an empty
				// user name with a password entered changes nothing.
				DVSecurity.DeleteDataSourceLogin("Default Power BI", dvUser.User);
				IsPowerBILoginDefined = false;
			}
		}
	}

	#endregion
}
