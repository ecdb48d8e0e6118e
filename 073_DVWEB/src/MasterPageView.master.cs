/*
 * Master page that records the URL of the page being viewed, turns async postback errors into
 * exceptions, runs the UAL check and marks touch devices. On each load, the current URL is stored
 * in DWState.ViewContentToDisplay; behind a reverse proxy it is first rebuilt to the client-facing
 * form. The UAL check uses a checker that another master placed in Context.Items, and otherwise
 * falls back to a redirecting check for the current user.
 */
using System;

using System.Text;

using ZalviRo;

using DVWEB;

public partial class DVWEB_MasterPageView : System.Web.UI.MasterPage
{
    protected System.Web.UI.ScriptManager scriptManager = null;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Global.EnableReverseProxySupport)
            DWState.ViewContentToDisplay = ZalviroUri.RebuildOriginalUri(this.Request, this.Request.Url).ToString();
        else
            DWState.ViewContentToDisplay = this.Request.Url.ToString();

        scriptManager = System.Web.UI.ScriptManager.GetCurrent(this.Page);
        if (scriptManager != null)
        {
            scriptManager.AsyncPostBackError += new EventHandler<System.Web.UI.AsyncPostBackErrorEventArgs>(scriptManager_AsyncPostBackError);
        }

        checkUAL(System.Web.HttpContext.Current);

        // The key check means the touch-class script is registered at most once per page.
        if (Global.IsHandledDevice(this.Request.ServerVariables["HTTP_USER_AGENT"]) && !this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoHandledDeviceStyle"))
        {
            StringBuilder startupScript = new StringBuilder();
            startupScript.Append("<script type=\"text/javascript\">");
            startupScript.Append("$(document.body).addClass('touch');");
            startupScript.Append("</script>");
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoHandledDeviceStyle", startupScript.ToString());
        }
    }

    private void scriptManager_AsyncPostBackError(object sender, System.Web.UI.AsyncPostBackErrorEventArgs e)
    {
        var context = System.Web.HttpContext.Current;
        // Replaces the async postback error with an exception that carries the failing request's
        // URL.
        throw new Global.AsyncPostBackErrorException(context.Error) { Url = this.Request.Url };
    }
    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    private void checkUAL(System.Web.HttpContext context)
    {
        ICheckUALAndAdvise checkUALIgnorer = (ICheckUALAndAdvise)context.Items["ICheckUALAndAdvise"];
        if (checkUALIgnorer == null)
            checkUALIgnorer = new CheckUALAndRedirectIfRequired(context, DWState.DVUser);

        checkUALIgnorer.CheckUAL();
    }
}
