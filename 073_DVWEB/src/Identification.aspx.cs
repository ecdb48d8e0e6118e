/*
 * Shows the current user's identification details: user names, group lists and client IP, an
 * optional Power BI data-source login and, for administrators, OAuth2 client registration. PreInit
 * captures the admin and password-change flags. The first load fills the controls through
 * DWWebInfo.InitIdentification and, when PBIX display is enabled, reads the stored Power BI login
 * and records in ViewState whether one exists. That ViewState flag later decides whether the apply
 * button adds, updates or deletes the login. Static page methods let client script list, create,
 * update and delete OAuth2 clients and generate new IDs and secrets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Security.Cryptography;
using System.Text;
using DVBLL;
using DVBLL.OAuth2;
using DVWEB;


public partial class Parameters_Identification : Page
{
    #region properties management

    /// <summary>
    /// Both flags are filled in Page_PreInit and exposed through protected getters, which the page
    /// markup, compiled as a derived class, can read.
    /// </summary>
    private bool _isAdmin;
    private bool _canChangePassword;

    protected bool IsAdmin
    {
        get { return _isAdmin; }
    }

    protected bool CanChangePassword
    {
        get { return _canChangePassword; }
    }

    #endregion

    #region page events
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
        _isAdmin = DWState.DVUser.IsAdministrator;
        // The change is allowed only when both the site-wide switch and the user's own right allow
        // it.
        _canChangePassword = Global.ChangePasswordAllowed &&
            DWState.DVUser.CanChangePassword;
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    #endregion

    #region buttons
    #endregion
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink
        {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Resources.PARAMETERS_Authentication,
            target = "_self"
        };
    }
    /// <summary>
    /// Must be stored before it is read, because the getter unboxes the ViewState entry directly to
    /// bool.
    /// </summary>
    bool IsPowerBILoginDefined
    {
        get { return (bool)ViewState["_isPowerBILoginDefined"]; }
        set { ViewState["_isPowerBILoginDefined"] = value; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            //***************************************************
            // manage case where access happen with a new session
            // this will cause default.aspx to be called to create
            // a new DVWEB session, and then this page will
            // redirect to the parameters/identification.aspx (this page) again
            //***************************************************
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

            // inform popup like modules should be closed on every page access
            // this should take place on every user access to a page from the navigation menu
            // it will not be used if the user performs an access from hyperlink on the same page
            DWState.NavMenuState = DVNavMenuState.Configure;

            // create menu
            IEnumerable<h<string, string, string>> hlist =
                new List<DWMenuItems.MenuLink>{
                        DWState.GetHomeRootLink(""),
                        DWState.GetCurrentNavMenuSectionLink(""),
                        GetCurrentPageLink()
                    }.Select(lnk => new h<string, string, string>(lnk.Text, lnk.URL, lnk.target));
            ctrlNavBar.DataSource = hlist;
            ctrlNavBar.DataBind();
            this.Page.Title = DWDisplay.BuildPageTitle(hlist.Last().Text);
            // Evaluates the data-binding expressions in the page head, which binding the nav bar
            // alone does not reach.
            Header.DataBind();

            DVUser dvUser = DWState.DVUser;
            bool isWinGroupsDefined;
            // Fills the name labels, both group list boxes and the IP label. The out flag reports
            // whether the Windows groups were found, and panWinInfo is shown only then.
            DWWebInfo.InitIdentification(HttpContext.Current,
                dvUser,
                labDVUserName,
                lbDVGroups,
                labWinUserName,
                lbWinGroups,
                labIP,
                out isWinGroupsDefined);

            // Rows is at least 2, so a list with zero or one group still shows as a box. Five
            // groups show five rows.
            lbDVGroups.Rows = Math.Max(lbDVGroups.Items.Count, 2);
            lbWinGroups.Rows = Math.Max(lbWinGroups.Items.Count, 2);
            panWinInfo.Visible = isWinGroupsDefined;

            if (!Global.EnablePBIXFileDisplay)
            {
                panPowerBIAuthentication.Visible = false;
                panPowerBILogin.Visible = false;
            }
            else
            {
                // A null result means no login is stored. Otherwise the string is tab-separated,
                // and the field at index 1 is shown as the user name.
                string pblogin = DVSecurity.GetPowerBILogin(DWState.DVUser.User);
                IsPowerBILoginDefined = pblogin != null;
                panPowerBILogin.Visible = false;
                if (IsPowerBILoginDefined)
                {
                    txtAzurePBIXUser.Text = pblogin.Split('\t')[1];
                    RefreshTokenDefined.Text = Resources.Parameters.ID_PowerBI_TokenDefined;
                }
                else
                {
                    txtAzurePBIXUser.Text = null;
                    RefreshTokenDefined.Text = Resources.Parameters.ID_PowerBI_TokenNotDefined;
                }
            }


            if (dvUser.IsAdministrator)
            {
                panOAuth2ClientIDs.Visible = true;
                // The token endpoint is the request's scheme, credentials, host and port joined to
                // the absolute path of ~/oauth2/token.ashx.
                txtOAuth2Endpoint.Text = ZalviRo.ZalviroUri.GetSchemeUserPasswordHostAndPort(Request) +
                    VirtualPathUtility.ToAbsolute("~/oauth2/token.ashx");
            }
        }
    }
    protected void CreateRefreshToken_Click(object sender, EventArgs e)
    {
        // endResponse false lets the current request finish instead of aborting the thread, and
        // dontuseRT=1 is passed on the query string.
        Response.Redirect("~/oauth2/Client/Authorize.aspx?dontuseRT=1", false);
    }
    protected void ApplyPowerBILogin_Click(object sender, EventArgs e)
    {
        DVUser dvUser = DWState.DVUser;
        // A non-empty user name updates the stored login or, when none exists, adds it and sets
        // the flag. With both fields empty and a login stored, the login is deleted. A password
        // entered with an empty user name changes nothing.
        if (txtPBIXUser.Text != String.Empty)
        {
            if (IsPowerBILoginDefined)
            {
                DVSecurity.UpdateDataSourceLogin(
                    "Default Power BI",
                    dvUser.User,
                    "Default Power BI",
                    dvUser.User,
                    txtPBIXUser.Text,
                    txtPBIXPassword.Text);
            }
            else
            {
                DVSecurity.AddDataSourceLogin(
                    "Default Power BI",
                    dvUser.User,
                    txtPBIXUser.Text,
                    txtPBIXPassword.Text);
                IsPowerBILoginDefined = true;
            }
        }
        else if(txtPBIXPassword.Text== String.Empty && IsPowerBILoginDefined)
        {
            DVSecurity.DeleteDataSourceLogin("Default Power BI", dvUser.User);
            IsPowerBILoginDefined = false;
        }
    }

    #region ajax
    [WebMethod]
    public static List<ZalviRo.Driver.WCF.OAuth2.OAuth2ClientCredentials> GetClientsCredentials()
    {
        var helper = new OAuth2Helper();
        // Returns OAuth2Helper's client list, which the page-method call serializes to JSON for
        // the script.
        return helper.GetClientsDescriptions(HttpContext.Current);
    }

    [WebMethod]
    public static string GetNewOAuth2ClientID()
    {
        StringBuilder sb = new StringBuilder();
        // A fresh GUID followed by a fixed suffix gives a different ID on each call. Nothing is
        // stored here.
        sb.Append(Guid.NewGuid().ToString());
        sb.Append(".zalviro.renrino.webportal.data");
        return sb.ToString();
    }

    [WebMethod]
    public static string GetNewOAuth2ClientSecret()
    {
        // 128 bytes from the cryptographic generator are encoded with UrlTokenEncode, which gives
        // URL-safe base64 with the padding replaced by a count digit. Here the result is 172
        // characters ending in "1".
        RNGCryptoServiceProvider prng = new RNGCryptoServiceProvider();
        byte[] secretbytes = new byte[128];
        prng.GetBytes(secretbytes);
        return HttpServerUtility.UrlTokenEncode(secretbytes);
    }

    [WebMethod]
    public static void CreateNewOAuth2ClientID(string clientID, string clientName, string[] redirectUris, string[] JSOrigs)
    {
        var helper = new OAuth2Helper();
        // The secret is generated server-side and not returned by this method, and the creation
        // date uses the server's local time. ToList throws ArgumentNullException if either array
        // is null.
        var client = new ZalviRo.Driver.WCF.OAuth2.OAuth2ClientCredentials
        {
            ClientID = clientID,
            Name = clientName,
            Secret = GetNewOAuth2ClientSecret(),
            CreationDate = DateTime.Now,
            AuthorizedRedirectURIs = redirectUris.ToList(),
            AuthorizedJSOrigins = JSOrigs.ToList()
        };
        helper.CreateNewOAuth2ClientID(client);
    }

    [WebMethod]
    public static void DeleteOAuth2ClientID(string clientID)
    {
        var helper = new OAuth2Helper();
        helper.DeleteOAuth2ClientID(clientID);
    }

    [WebMethod]
    public static void UpdateOAuth2ClientID(
        string clientID, 
        string clientName, 
        string[] redirectUris,
        string[] JSOrigs)
    {
        var helper = new OAuth2Helper();
        // Builds the client the same way as CreateNewOAuth2ClientID, so every update also carries
        // a newly generated secret and a new creation date.
        var client = new ZalviRo.Driver.WCF.OAuth2.OAuth2ClientCredentials
        {
            ClientID = clientID,
            Name = clientName,
            Secret = GetNewOAuth2ClientSecret(),
            CreationDate = DateTime.Now,
            AuthorizedRedirectURIs = redirectUris.ToList(),
            AuthorizedJSOrigins = JSOrigs.ToList()
        };
        helper.UpdateOAuth2ClientID(clientID, client);
    }
    #endregion
}
