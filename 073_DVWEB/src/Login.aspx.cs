/*
 * Login page that signs the user in automatically from UID/PWD cookie values or uid/pwd query
 * values, or through the form's OK button. Both paths follow the same steps: build a DVUser, run
 * the UAL check (which may redirect to a licence page and stop), set the forms-auth cookie, store
 * the DVUser in the session, write the credentials back to cookies, and redirect to GetToUrl.
 * GetToUrl returns the requested return URL only when IsLocalUrl accepts it and it is not a login
 * or session timeout page; otherwise it returns Default.aspx. When CheckCodeLength is nonzero, the
 * form path also requires the entered check code to match the cookie.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVWEB;
using DVBLL;
using ZalviRo;

public partial class Login : System.Web.UI.Page
{
    /// <summary>
    /// Get the URL where the user has to be redirected after the successfull autentication by him/her. 
    /// If the QueryString refers to DVWeb login pages or to the session timeout page we will return the 
    /// home page as the result. 
    /// </summary>
    /// <returns>The URL of the page where the user has to be sent after the authentication procedure.</returns>
    private string GetToUrl() 
    {
        string url = string.Empty;
        string pathReturnUrl = DVQS.GetReturnUrl(Request.QueryString);

        // Example: a return URL of Login.aspx?x=1 contains LOGIN.ASPX once uppercased, so
        // Default.aspx is used rather than sending the user back to the login page.
        if (pathReturnUrl == null || !IsLocalUrl(pathReturnUrl) || pathReturnUrl.ToUpper().Contains("LOGIN.ASPX") || pathReturnUrl.ToUpper().Contains("SESSIONTIMEOUT.ASPX"))
            url = "Default.aspx";
        else
            url = pathReturnUrl;

        return url;
    }

    private bool IsLocalUrl(string url)
    {
        // Empty input and input with control characters, such as CR or LF, are rejected before
        // parsing.
        string value = url.Trim();
        if (value.Length == 0 || value.Any(char.IsControl))
            return false;

        Uri uri;
        if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
            return false;

        // Relative URLs are accepted unless they start with //, /\ or \, which browsers can treat
        // as pointing to another host.
        if (!uri.IsAbsoluteUri)
            return !value.StartsWith("//") && !value.StartsWith("/\\") && !value.StartsWith("\\");

        // An absolute URL must use http or https and name either the request host or, with
        // reverse-proxy support on, the host of the rebuilt original URI.
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return false;

        if (string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
            return true;

        return Global.EnableReverseProxySupport
            && string.Equals(uri.Host, ZalviroUri.RebuildOriginalUri(Request, Request.Url).Host, StringComparison.OrdinalIgnoreCase);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks are handled by OK_Click; only the first request handles logout and automatic
        // login.
        if (IsPostBack) return;

        Page.Title = DWDisplay.BuildPageTitle(Resources.Resources.LoginPageTitle);
        

        // A logout query value signs the user out and returns without showing the form.
        if (DVQS.GetLogout(Request.QueryString) != null)
        {
            DWWebInfo.Logout(Response);
            return;
        }

        //login with a HTTP argument
        if ((DWCookie.UID != string.Empty && DWCookie.PWD != string.Empty) || 
            (DVQS.GetUid(Request.QueryString) != null && DVQS.GetPwd(Request.QueryString) != null))
        {
            string UID = string.Empty;
            string PWD = string.Empty;

            // When both are present, cookie credentials take priority over query values.
            if (DWCookie.UID != string.Empty && DWCookie.PWD != string.Empty)
            {
                UID = DWCookie.UID;
                PWD = DWCookie.PWD;
            }
            else
            {
                UID = DVQS.GetUid(Request.QueryString);
                PWD = DVQS.GetPwd(Request.QueryString);
            }

            Trace.Write("UID", UID);

            DVUser dvUser = new DVUser(Global.UALTimeout, UID, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), PWD, HttpContext.Current.Session.SessionID, DWState.LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);
            // A true result means the UAL check has already redirected, so nothing more runs.
            if (Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, dvUser))
                return;

            // A null User means authentication failed, and the page falls through to show the
            // login form.
            if (dvUser.User != null)
            {
                string URL = GetToUrl();
                Trace.Write("URL", "Redirect to " + URL);

                FormsAuthentication.SetAuthCookie(dvUser.User, false);
                HttpContext.Current.Session[DWState._DVUser] = dvUser;

                DWCookie.UID = UID;
                DWCookie.PWD = PWD;

                Response.Redirect(URL, true);
                return;
            }
        }
        else
        {
            Trace.Write("UID", "not supplied");
        }
        
        // With no check code configured, the check code and pictogram rows are hidden.
        if (Global.CheckCodeLength == 0)
        {
            trCheckCode.Visible = false;
            trPictogram.Visible = false;
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
    }

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void OK_Click(object sender, EventArgs e)
    {
        // Same steps as the automatic login, but using the typed user name and password.
        DVUser dvUser = new DVUser(Global.UALTimeout, txtUID.Text, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), txtPWD.Text, HttpContext.Current.Session.SessionID, DWState.LeoCnxID, Global.DWAuthMode, Global.DataSourceForWebLogin);
        if (Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext.Current, dvUser))
            return;

        if (dvUser.User != null)
        {
            // The typed check code must equal the cookie value exactly, including case, unless
            // check codes are turned off.
            if (Global.CheckCodeLength == 0 || txtCheckCode.Text == DWCookie.CheckCode)
            {
                string URL = GetToUrl();
                Trace.Write("URL", "Redirect to " + URL);

                FormsAuthentication.SetAuthCookie(dvUser.User, false);
                HttpContext.Current.Session[DWState._DVUser] = dvUser;

                DWCookie.UID = txtUID.Text;
                DWCookie.PWD = txtPWD.Text;

                Response.Redirect(URL, true);
                return;
            }
        }
        
        // A wrong password and a wrong check code give the same message, chosen only by whether
        // check codes are on.
        if (Global.CheckCodeLength == 0)
        {
            labError.Text = System.Web.HttpUtility.HtmlEncode(Resources.Resources.InvalidLogin);
        }
        else
        {
            labError.Text = System.Web.HttpUtility.HtmlEncode(Resources.Resources.InvalidLoginCheckCode);
        }
    }
}
