/*
 * Application object of the web site: at start it builds the single GlobalData that loads
 * configuration and caches, and on each request it echoes the full URL to the debug output.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Configuration;
using ZalviRo.Core.Win32;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.OData.Server.Configuration;
using BelmeZa.Leo;
using BelmeZa.ODataRequestHandler;
using BelmeZa.Paths;

namespace BelmeZa
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Assigned once in Application_Start and read through this static property elsewhere, for
        /// example by SecurityHelper; it stays null until that event has run.
        /// </summary>
        public static GlobalData GlobalData { get; private set; }

        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalData = new GlobalData();
        }
        private void Global_PostAuthenticateRequest(object sender, EventArgs e)
        {
        }
        protected void Session_Start(object sender, EventArgs e)
        {
        }
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            string url = HttpContext.Current.Request.Url.ToString();
            // Runs for every request with the whole URL, query string included, and a trailing
            // newline so each URL becomes its own debug line.
            Kernel.OutputDebugString(url + Environment.NewLine);
        }
        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }
        protected void Application_Error(object sender, EventArgs e)
        {
        }
        protected void Session_End(object sender, EventArgs e)
        {
        }
        protected void Application_End(object sender, EventArgs e)
        {
        }
    }
}
