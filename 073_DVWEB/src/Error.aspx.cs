/*
 * Error page that looks for the last error in three places in turn: the HttpContext, the session's
 * "lastError" entry, and an XML record in the temp folder named by the info query value. It then
 * unwraps wrapper exceptions and passes the exception and URL to the markup through ViewData. The
 * stack depth used for formatting comes from the session's "stackDepth" entry and defaults to 50.
 * labError gets the full formatted message only for user errors. Its text is then HTML-encoded,
 * with line breaks turned into <br/>, before DataBind.
 */
using System;
using System.IO;
using System.Web;
using System.Xml.Linq;
using System.Resources;
using System.Web.UI;

using ZalviRo.Web.UI.Controls;

using DVBLL;
using DVWEB;
using ZalviRo;
using ZalviRo.Core.Exceptions;

using Resources;

public partial class DVWEB_Error : System.Web.UI.Page
{
    /// <summary>
    /// Holder that the markup binds to through the ViewData property once Page_Load has filled it.
    /// </summary>
    public class CViewData
    {
        public Exception Ex { get; set; }
        public Uri Url { get; set; }
    }

    private CViewData viewData = new CViewData();

    /// <summary>The error that 089's ErrorModule recorded (its info file) before it sent the user here.</summary>
    private class RecordedError : Exception
    {
        private readonly string stackTrace;

        /// <summary>
        /// Message, Source and StackTrace come from child elements of the same names; a missing
        /// element casts to null.
        /// </summary>
        public RecordedError(XElement info) : base((string)info.Element("Message"))
        {
            Source = (string)info.Element("Source");
            stackTrace = (string)info.Element("StackTrace");
        }

        /// <summary>
        /// Overridden because Exception.StackTrace has no setter and would be null for an exception
        /// that was never thrown.
        /// </summary>
        public override string StackTrace
        {
            get { return stackTrace; }
        }
    }

    /// <summary>
    /// Forbidden (403) HttpExceptions and any HttpRequestException count as user errors; every
    /// other exception returns false and gets no formatted message.
    /// </summary>
    private bool IsUserError(Exception ex)
    {
        if (ex is System.Web.HttpException)
            return (((System.Web.HttpException)ex).GetHttpCode() == (int)System.Net.HttpStatusCode.Forbidden);
        else if (ex is System.Net.Http.HttpRequestException)
            return true;
        return false;
    }

    protected DVWEB_Error.CViewData ViewData
    {
        get { return viewData; }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Uri Url = Request.Url;
        System.Exception LastError = null;

        int CallStackDepth = 50;

        try
        {
            HttpContext context = HttpContext.Current;
            LastError = context.Error;

            //When the context holds no error, the last error may have been
            //stored in a session variable.
            if (LastError == null)
            {
                try
                {
                    // Reading the session can throw when the page has no session, so a failure
                    // just leaves LastError null.
                    LastError = (Exception)Session["lastError"];
                }
                catch (Exception)
                {
                }
            }

            //Else ErrorModule (089) recorded it in a file of the temp folder,
            //named by ?info=.
            string info = Request.QueryString["info"];
            if (LastError == null && !string.IsNullOrEmpty(info))
            {
                // Path.GetFileName keeps only the last name component of the query value, so the
                // file is read from the temp folder itself; the record's Url element replaces the
                // request URL that is displayed.
                XElement record = XElement.Load(Path.Combine(Path.GetTempPath(), Path.GetFileName(info)));
                Url = new Uri((string)record.Element("Url"));
                LastError = new RecordedError(record);
            }

            try
            {
                object StackDepth = Session["stackDepth"];
                // TryParse sets CallStackDepth to 0 when it fails, so 50 is put back; a missing
                // entry keeps the initial 50.
                if ((StackDepth != null) && !int.TryParse(StackDepth.ToString(), out CallStackDepth))
                    CallStackDepth = 50;
            }
            catch (Exception)
            {
                //Just use the default value
                CallStackDepth = 50;
            }

            // Clearing the error stops further error handling for this request; an Expires value
            // of -1 keeps the response from being cached.
            context.ClearError();
            context.Response.Expires = -1;

            if (LastError != null)
            {
                // The async wrapper is removed first and any HttpUnhandledException inside it
                // second, so both layers are peeled when they are nested.
                if (LastError is DVWEB.Global.AsyncPostBackErrorException && LastError.InnerException != null)
                {
                    Url = ((DVWEB.Global.AsyncPostBackErrorException)LastError).Url;         //Navigation
                    LastError = LastError.InnerException;
                }

                if (LastError is HttpUnhandledException && LastError.InnerException != null)
                {
                    LastError = LastError.InnerException;

                    // IndexOf > 0 needs the pipe address to appear after the start of the message;
                    // a localized hint that the service is not started is then appended to
                    // labError.
                    if (LastError is System.ServiceModel.EndpointNotFoundException && LastError.Message.IndexOf("net.pipe://localhost/ZalviRoDriverService") > 0)
                    {
                        labError.Text += "<br />(" + Resources.Secure.ErrZalviRoDalServiceNotStarted + ")";
                    }
                }
            }

        }
        catch (Exception)
        {
            //do nothing
        }

        // A failure anywhere above keeps whatever error was already found, or falls back to this
        // generic exception when none was.
        if (LastError == null)
            LastError = new Exception("An unknown exception occured.");

        viewData.Ex = LastError;
        viewData.Url = Url;

        if (this.IsUserError(LastError))
            labError.Text = LastError.GetMessage(true, CallStackDepth, true, true);

        // Encoding comes before the newline replacement so the added <br/> tags stay markup; "\r"
        // is dropped so a CRLF pair yields a single break.
        if (labError.Text != null)
        {
            labError.Text = System.Web.HttpUtility.HtmlEncode(labError.Text);
            labError.Text = labError.Text.Replace("\n", "<br/>").Replace("\r", string.Empty);

            this.Page.DataBind();
        }
    }

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
        Page.Title = DWDisplay.BuildPageTitle(Resources.Resources.ErrorPageTitle);
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
}
