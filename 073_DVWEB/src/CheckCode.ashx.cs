using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

using DVWEB;
using ZalviRo;
/// <summary>
/// Handler that renders a new security code image.
///</summary>
public class CheckCode : IHttpHandler, IRequiresSessionState
{
    /// <summary>
    /// Session state is loaded for this request because the handler implements
    /// IRequiresSessionState.
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        DWSecurity.GenerateSecurityCode(context.Response);
    }

    /// <summary>
    /// Returning true lets one instance serve concurrent requests, so the handler must keep no
    /// per-request fields.
    /// </summary>
    public bool IsReusable
    {
        get { return true; }
    }

}
