/*
 * Logs the user out at LoadComplete by calling DWState.Logout and then abandoning the session.
 * Theme, title and culture are set in the earlier page stages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVWEB;

public partial class DVWEB_Logout : System.Web.UI.Page
{

    protected void Page_LoadComplete(object sender, EventArgs e)
    {
        DWState.Logout(null);

        Session.Abandon(); 
    }
	protected void Page_Load(object sender, EventArgs e)
	{
	}

	protected void Page_PreInit(object sender, System.EventArgs e)
	{
		Page.Theme = DWCookie.Theme;
        Page.Title = DWDisplay.BuildPageTitle();
	}

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
}
