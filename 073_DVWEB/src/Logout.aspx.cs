/*
 * Logout page that, after loading completes, logs the user out of DWState, clears OAuth2 session
 * data and abandons the session; the other handlers only set the theme, title and culture.
 */
using System;
using System.Web.UI.WebControls;

using ZalviRo.Web.UI.Controls;

using DVBLL;
using DVBLL.OAuth2;
using DVWEB;

using Resources;

public partial class DVWEB_Logout : System.Web.UI.Page
{
    protected void Page_LoadComplete(object sender, EventArgs e)
    {
        DWState.Logout(null);

        OAuth2SessionData.Clear(Session);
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
