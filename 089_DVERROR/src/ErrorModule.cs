using System;
using System.Web;
using System.IO;
using System.Xml;

namespace DVERROR
{
    /// <summary>
    /// Error Module.
    /// </summary>
    public class ErrorModule : IHttpModule
    {
        /// <summary>
        /// Inits the specified app.
        /// </summary>
        /// <param name="app">The app.</param>
        public void Init(HttpApplication app)
        {
            app.Error += new EventHandler(this.app_ErrorOnlyFullPostBack);

            //
            // error handling for partial postbacks
            // (these only appear in .NET 3.5)
            //
            // these occur BEFORE Error event, so it is possible to get a
            // NavigateToNewLocationScriptBlock item that only then can be 
            // changed to an error message
            //
            app.PostMapRequestHandler  += new EventHandler(this.app_PostMapRequestHandler);

        }

        /// <summary>
        /// Any failure while hooking is swallowed so that request processing is never blocked here.
        /// </summary>
        private void app_PostMapRequestHandler(object sender, EventArgs e)
        {
            try
            {
                // Only Page handlers have an Error event to hook. Other handlers fall through to
                // the application Error event.
                if (HttpContext.Current.Handler is System.Web.UI.Page)
                {
                    System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
                    if (page != null)
                    {
                        // often called the ErrorPage this page handler are created
                        // dynamically on a PER request basis (that is why we hook it
                        // up here and not manually on some pages)
                        page.Error += new EventHandler(this.app_ErrorFullAndPartialPostBack);
                    }                   
                }
            }
            catch
            {}            
        }


        /// <summary>
        /// Runs in the page's own Error event, so the exception is still set and a partial postback
        /// can be turned into a redirect. This has to come before the application-level handler,
        /// which clears the error.
        /// </summary>
        private void app_ErrorFullAndPartialPostBack(object sender, EventArgs e)
        {
            HttpContext objctx;

            objctx = HttpContext.Current;
            if (objctx == null) { return; }

            System.Exception ex = objctx.Server.GetLastError();
            if (ex == null) { return; }
            objctx.Server.ClearError();


            string fileName = null;
            
            //
            // lets try to log the issue (else skip it
            //
            try
            {
                // GetTempFileName creates an empty file with a unique name. That file stays on
                // disk after the redirect, because nothing here deletes it.
                fileName = Path.GetTempFileName();
                XmlTextWriter wr = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
                wr.WriteStartDocument();
                
                wr.WriteStartElement("info");
                
                wr.WriteElementString("Url", objctx.Request.Url.ToString());
                wr.WriteElementString("Source", ex.Source);
                wr.WriteElementString("Message", ex.Message);
                wr.WriteElementString("StackTrace", ex.StackTrace);

                
                wr.WriteEndElement();

                wr.WriteEndDocument();
                wr.Flush();
                wr.Close();

                fileName = Path.GetFileName(fileName);
            }
            catch
            { 
                // If any write fails, the file name is dropped and the visitor still reaches the
                // error page, only without the info parameter.
                fileName = null;
            }


            if (fileName == null)
            {
                // Redirect with endResponse true ends the request by throwing
                // ThreadAbortException. It sits outside the try, so that throw is not swallowed.
                objctx.Response.Redirect ("~/Error.aspx", true);
            }
            else
            {
                // The query carries only the bare file name, never the temp folder path. The error
                // page must rebuild the full path from the same temp directory.
                objctx.Response.Redirect("~/Error.aspx?info=" + fileName, true);
            }

        }


        /// <summary>
        /// Runs after the page-level handler. It clears the error so ASP.NET does not show its own
        /// error screen.
        /// </summary>
        private void app_ErrorOnlyFullPostBack(object sender, EventArgs e)
        {
            try
            {
                //
                // ok some code here can cause redirection 
                // issues - if we try to transfer to a page
                // while a page is being transfered - lets
                // examine things first
                //
                // ok some more fun quirks:
                //    1) redirect to javascript - IE+ and FIREFOX - can redirect back to the page and cause an error loop
                //    2) Transfer - odd results - can't do a Response.Write(context...)

                HttpContext objctx;

                objctx = HttpContext.Current;
                if (objctx == null) { return; }

                string oldUrl = objctx.Request.Url.ToString();
                if (oldUrl == null) { return; }

                // errors not handled at page level are logged and shown here
                if (oldUrl.Contains("ErrorXXX.aspx") == false)
                {
                    this.app_ErrorFullAndPartialPostBack(sender, e);
                }

                // lets quit the error
                objctx.Server.ClearError();

                // for debuggin
                if (oldUrl.Contains("ErrorXXX.aspx") == true)
                {
                    // Only URLs containing ErrorXXX.aspx are transferred. All other errors are
                    // logged and redirected above.
                    HttpContext.Current.Server.Transfer("~/Error.aspx", true);
                }                
            }
            catch
            {}       
        }

        /// <summary>
        /// Disposes the module.
        /// </summary>
        public void Dispose()
        {

        }

    }

}
