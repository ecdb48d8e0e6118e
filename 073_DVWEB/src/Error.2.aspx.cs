/*
 * Error page that picks the exception to show, unwraps it and binds it with the request URL to the
 * markup. Page_Load takes the context error, or failing that the "lastError" session value. It
 * unwraps an AsyncPostBackErrorException, taking its Url, and then an HttpUnhandledException. It
 * adds a note when the inner exception reports the local named-pipe driver service unreachable. A
 * 403 HttpException shows its own message, and the label text is HTML-encoded before DataBind.
 * PreInit sets theme and title.
 */
using DVBLL;
using ZalviRo.Core.Extensions;
using ZalviRo.Secure.UserManagement;

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVWEB;

using ControlDV=Zalviro.Web.UI.Controls.ImpStyleSheet;

public partial class DVWEB_Error : System.Web.UI.Page
{
    /// <summary>
    /// Ex and Url are filled in Page_Load before DataBind, so binding expressions in the markup can
    /// read them.
    /// </summary>
    private CViewData viewData = new CViewData();
    public class CViewData
    {
        public Exception Ex { get; set; }
        public Uri Url { get; set; }
    }

    protected CViewData ViewData
    {
        get
        {
            return viewData;
        }
    }

    /// <summary>
    /// Only an HttpException with status 403 counts; every other exception returns false.
    /// </summary>
    private bool IsUserError(Exception ex)
    {
        if (ex is HttpException)
        {
            if (((HttpException)ex).GetHttpCode() == 403)
            {
                return true;
            }
        }
        return false;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Uri url = Request.Url;
        Exception ex = null;
        try
        {
            HttpContext ctx = HttpContext.Current;
            ex = ctx.Error;
            if (ex == null)
            {
                try
                {
                    // Any failure reading or casting the session value is swallowed, leaving ex
                    // null.
                    ex = (Exception)Session["lastError"];
                }
                catch (Exception) { }
            }
            // Clearing the error keeps ASP.NET from handling it further; Expires = -1 marks the
            // response as already expired.
            ctx.ClearError();
            ctx.Response.Expires = -1;

            if (ex != null)
            {
                // DW-6365: Forbiden url when deep link not validated.
                if (ex is DVWEB.Global.AsyncPostBackErrorException && ex.InnerException != null)
                {
                    // The URL reported becomes the one carried by the postback wrapper instead of
                    // the error page's own.
                    url = ((DVWEB.Global.AsyncPostBackErrorException)(ex)).Url;
                    ex = ex.InnerException;
                }

                if ((ex is HttpUnhandledException) && (ex.InnerException != null))
                {
                    ex = ex.InnerException;
                    if ((ex is System.ServiceModel.EndpointNotFoundException) && (ex.Message.IndexOf("net.pipe://localhost/ZalviRoDriverService") > 0))
                    {
                        this.labError.Text += "<br />(" + Resources.Secure.ErrZalviRoDalServiceNotStarted + ")";
                    }
                }
            }
        }
        catch (Exception) { }
        // Guarantees ViewData.Ex is never null for binding.
        if (ex == null)
        {
            ex = new Exception("An unknown exception occured.");
        }
        this.ViewData.Ex = ex;
        this.ViewData.Url = url;

        if (IsUserError(ex))
        {
            // Overwrites the label, dropping any service note appended earlier.
            this.labError.Text = ex.Message;
        }
        if (this.labError.Text != null)
        {
            // Encoding covers all label text, including the appended note.
            this.labError.Text = System.Web.HttpUtility.HtmlEncode(this.labError.Text);
        }
        this.Page.DataBind();

    }

    /// <summary>
    /// Theme must be assigned in PreInit to take effect.
    /// </summary>
    protected void Page_PreInit (object sender, EventArgs e)
    {
        this.Page.Theme = DWCookie.Theme;
        this.Page.Title = DWDisplay.BuildPageTitle(Resources.Resources.ErrorPageTitle);
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
}
