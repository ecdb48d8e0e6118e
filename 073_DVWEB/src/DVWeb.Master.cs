/*
 * Master page code that, on each load, records the request URL in DWState (rebuilt through
 * ZalviroUri.RebuildOriginalUri when reverse-proxy support is on), hooks async postback errors so
 * they are rethrown with that URL, runs a user-access check, and adds a touch class to the body
 * for handled devices. checkUAL uses whatever ICheckUALAndAdvise object a page stored in
 * HttpContext.Items under "ICheckUALAndAdvise", and otherwise creates a redirecting checker. The
 * IgnoreUAL master stores an IgnoreUAL instance there in Page_Init, which runs before any
 * Page_Load in the request, so pages under it get that object instead. The theme is taken from a
 * cookie in Page_PreInit.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;

using ZalviRo;

using DVWEB;

//This is the master page used on almost Web Application pages. It is the DVWeb.Master file.
public partial class DVWEB_MasterPageView : System.Web.UI.MasterPage
{
    protected ScriptManager scriptManager;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (Global.EnableReverseProxySupport)
        {
            DWState.ViewContentToDisplay = ZalviroUri.RebuildOriginalUri(this.Request, this.Request.Url).ToString();
        }
        else
        {
            DWState.ViewContentToDisplay = this.Request.Url.ToString();
        }

        // GetCurrent returns null when the page has no ScriptManager, so the error hook is
        // attached only when one exists.
        scriptManager = ScriptManager.GetCurrent(this.Page);
        if (scriptManager != null)
        {
            scriptManager.AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>(scriptManager_AsyncPostBackError);
        }

        checkUAL(HttpContext.Current);

        if (Global.IsHandledDevice(this.Request.ServerVariables["HTTP_USER_AGENT"]))
        {
            // The key is checked first so the touch-class script is registered only once per page.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoHandledDeviceStyle"))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<script type=\"text/javascript\">");
                sb.Append("$(document.body).addClass('touch');");
                sb.Append("</script>");
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoHandledDeviceStyle", sb.ToString());
            }
        }
    }

    void scriptManager_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
    {
        // The error page recognises this exception type and reads its Url and InnerException, so
        // the failing page's URL is shown instead of the error page's own URL.
        throw new Global.AsyncPostBackErrorException(HttpContext.Current.Error) { Url = this.Request.Url };
    }

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    void checkUAL(HttpContext context)
    {
        // Casting a missing entry gives null, so pages that stored nothing get the redirecting
        // checker below.
        ICheckUALAndAdvise iCheck = (ICheckUALAndAdvise)context.Items["ICheckUALAndAdvise"];

        if (iCheck == null)
            iCheck = new CheckUALAndRedirectIfRequired(context, DWState.DVUser);

        iCheck.CheckUAL();
    }
}

public partial class DVWEB_MasterPageViewIgnoreUAL : System.Web.UI.MasterPage
{
    protected void Page_Init(object sender, System.EventArgs e)
    {
        string pageType = this.ContentPlaceHolder1.Page.GetType().FullName;

        ICheckUALAndAdvise iCheck = new IgnoreUAL();
        this.Context.Items["ICheckUALAndAdvise"] = iCheck;
    }
}
