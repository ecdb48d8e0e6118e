/*
 * Signs users in from one of three sources. On a first request, stored cookie credentials, or a
 * uid and pwd in the query string, are tried automatically. Otherwise the user submits the form
 * with OK_Click. Each path builds a DVUser, lets the UAL check redirect when needed, and on
 * success sets the forms authentication cookie, stores the user in the session, saves the
 * credentials in cookies and redirects to GetToUrl. A logout query parameter logs out instead.
 */
using System;

using System.Web;

using ZalviRo;

using DVBLL;
using DVWEB;

/// <summary>
/// Login page
/// </summary>
public partial class Login : System.Web.UI.Page
{
    /// <summary>
    /// Falls back to Default.aspx when the return URL is missing, fails IsLocalUrl, or points at
    /// the login or session-timeout page. For example, "/App/login.aspx?x=1" contains "LOGIN.ASPX"
    /// once upper-cased, so it becomes Default.aspx.
    /// </summary>
    private String GetToUrl()
    {
        String toUrl = String.Empty;
        String url = DVQS.GetReturnUrl(Request.QueryString);
        if ((url == null) || !IsLocalUrl(url) || (url.ToUpper().Contains("LOGIN.ASPX") || url.ToUpper().Contains("SESSIONTIMEOUT.ASPX")))
        {
            toUrl = "Default.aspx";
        } 
        else
        {
            toUrl = url;
        }

        return toUrl;
    }

    /// <summary>
    /// An absolute URL passes only with http or https and a host equal to the request host, or,
    /// when reverse proxy support is on, equal to the client-facing host. A relative URL is refused
    /// when it starts with "//", "/\" or "\", which browsers can read as a different host.
    /// </summary>
    private Boolean IsLocalUrl(String url)
    {
        Uri vUri;
        if (Uri.TryCreate(url, UriKind.Absolute, out vUri))
            return (vUri.Scheme == Uri.UriSchemeHttp || vUri.Scheme == Uri.UriSchemeHttps)
                && (String.Equals(vUri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase)
                    || (Global.EnableReverseProxySupport && String.Equals(vUri.Host, ZalviroUri.RebuildOriginalUri(Request, Request.Url).Host, StringComparison.OrdinalIgnoreCase)));
        return Uri.TryCreate(url, UriKind.Relative, out vUri)
            && !url.StartsWith("//", StringComparison.Ordinal)
            && !url.StartsWith("/\\", StringComparison.Ordinal)
            && !url.StartsWith("\\", StringComparison.Ordinal);
    }

    #region Page events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;

        Page.Title = DWDisplay.BuildPageTitle(Resources.Resources.LoginPageTitle);

        if (DVQS.GetLogout(Request.QueryString) != null)
        {
            DWWebInfo.Logout(Response);

            return;
        }

        if ((DWCookie.UID != String.Empty && DWCookie.PWD != String.Empty) ||
            (DVQS.GetUid(Request.QueryString) != null && DVQS.GetPwd(Request.QueryString) != null))
        {
            String vUID = String.Empty;
            String vPWD = String.Empty;

            // Cookie credentials take precedence when both the cookies and the query string supply
            // a uid and pwd.
            if (DWCookie.UID != String.Empty && DWCookie.PWD != String.Empty)
            {
                vUID = DWCookie.UID;
                vPWD = DWCookie.PWD;
            }
            else
            {
                vUID = DVQS.GetUid(Request.QueryString);
                vPWD = DVQS.GetPwd(Request.QueryString);
            }

            Trace.Write("UID", vUID);
            DVUser vDVUser = new DVUser(Global.UALTimeout, vUID, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), vPWD, HttpContext.Current.Session.SessionID, DWState.LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);

            //check ual not expired
            if (Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, vDVUser))
                return;

            if (vDVUser.User != null)
            {
                String vToUrl = GetToUrl();
                Trace.Write("URL", "Redirect to " + vToUrl);

                System.Web.Security.FormsAuthentication.SetAuthCookie(vDVUser.User, false);
                HttpContext.Current.Session[DWState._DVUser] = vDVUser;

                DWCookie.UID = vUID;
                DWCookie.PWD = vPWD;

                // Redirect with true ends the response here, so the return after it is normally
                // not reached.
                Response.Redirect(vToUrl, true);

                return;
            }
        }
        else
            Trace.Write("UID", "not supplied");

        // Reached only when no automatic sign-in redirected. With a check-code length of zero,
        // both check-code rows are hidden from the form.
        if (Global.CheckCodeLength == 0)
        {
            trCheckCode.Visible = false;
            trPictogram.Visible = false;
        }
    }

    protected override void OnPreRender(System.EventArgs e)
    {
        base.OnPreRender(e);
    }
    #endregion

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void OK_Click(Object sender, EventArgs e)
    {
        DVUser vDVUser = new DVUser(Global.UALTimeout, txtUID.Text, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), txtPWD.Text, HttpContext.Current.Session.SessionID, DWState.LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);
    
        //check ual not expired
        if (Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, vDVUser))
            return;

        if (vDVUser.User != null)
        {
            // When check codes are enabled, the typed code must exactly match, case-sensitively,
            // the code stored in the cookie.
            Boolean vValidCheckCode = (Global.CheckCodeLength == 0) ? true : ((txtCheckCode.Text == DWCookie.CheckCode));
            if (vValidCheckCode)
            {
                String vToUrl = GetToUrl();
                Trace.Write("URL", "Redirect to " + vToUrl);

                System.Web.Security.FormsAuthentication.SetAuthCookie(vDVUser.User, false);
                HttpContext.Current.Session[DWState._DVUser] = vDVUser;

                DWCookie.UID = txtUID.Text;
                DWCookie.PWD = txtPWD.Text;

                Response.Redirect(vToUrl, true);
                return;
            }
        }

        // Reached after any failure: bad credentials or a wrong check code. The message mentions
        // the check code only when check codes are enabled.
        if (Global.CheckCodeLength==0)
        {
            labError.Text = HttpUtility.HtmlEncode(Resources.Resources.InvalidLogin);
        }
        else
        {
            labError.Text = HttpUtility.HtmlEncode(Resources.Resources.InvalidLoginCheckCode);
        }
    }
}
