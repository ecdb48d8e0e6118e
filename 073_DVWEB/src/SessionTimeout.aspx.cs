/*
 * Shows the session-timeout or login-refused page: it takes its theme, title and culture from the
 * DVWEB helpers, prints the UAL query value, picks the link text by whether that value is present,
 * and abandons the session once loading completes.
 */
using System;
using System.Web;
using ZalviRo.Configuration;
using ZalviRo.Web.Protocol;
using DVBLL;

public partial class SessionTimeout : System.Web.UI.Page
{
    protected void Page_LoadComplete(object sender, EventArgs e)
    {
        // Abandon runs after Load, so the handlers before it still see the session state.
        this.Session.Abandon();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            return;
        }

        // Encoding comes before the line-break replacement, so the inserted br tags are the only
        // live markup and everything taken from the query string stays text.
        labUAL.Text = HttpUtility.HtmlEncode(DVQS.GetUAL(Request.QueryString));
        labUAL.Text = labUAL.Text.Replace("\r\n", "<br/>");
    }

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        this.Page.Theme = DVWEB.DWCookie.Theme;
        this.Page.Title = DVWEB.DWDisplay.BuildPageTitle();
    }

    protected override void InitializeCulture()
    {
        DVWEB.DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        string ual = DVBLL.DVQS.GetUAL(Request.QueryString);
        if ((ual != null) && (ual != string.Empty))
        {
            linkDefault.Text = Resources.Resources.LoginNotAllowed + " (ual=" + HttpUtility.UrlEncode(ual) + ")";
        }
        else
        {
            linkDefault.Text = Resources.Resources.SessionTimeout;
        }
    }
}
