using System;
using System.Web.UI;

/// <summary>
/// This page is only necessary to read the url's hash-part (as the http server does not get it)
/// that's how we get the OAuth2 tokens. It sends it back to OAuth2AuthenticatedStep2.ashx that
/// effectively cleans it in the browser and calls a second webpage in the DataViz server
/// that gets user information and eventually redirects the browser
/// to the target page.
/// </summary>
namespace DVWEB.oauth2
{
    /// <summary>
    /// Nothing happens server-side here, because the tokens arrive in the URL fragment, which the
    /// browser never sends to the server.
    /// </summary>
    public class OAuth2Authenticated : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
