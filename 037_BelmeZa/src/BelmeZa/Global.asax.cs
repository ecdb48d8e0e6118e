/*
 * Hooks the ASP.NET application lifecycle. On start it records the worker process id in the
 * machine registry and builds the shared configuration object. On each request it sends the URL to
 * the debugger output, and on end it resets the registry value to zero. The remaining handlers are
 * empty.
 */
using Microsoft.Win32;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Web;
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
using BelmeZa.Paths;
using BelmeZa.ODataRequestHandler;

namespace BelmeZa
{
    public class Global : HttpApplication
    {
        /// <summary>
        /// Assigned only in Application_Start, so it is null until that has run.
        /// </summary>
        public static GlobalData GlobalData { get; private set; }

        private static void StoreWP3PProcessIdInRegistry(bool clear = false)
        {
            var pid = clear ? 0 : Process.GetCurrentProcess().Id;

            // The key is opened writable; if it is absent nothing is written and no error is
            // raised.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DataSet\Dynamic Data Web\General", true))
            {
                if (key != null)
                {
                    key.SetValue("CnDOData_w3wp", pid);
                }
            }
        }

        protected void Application_Start(object sender, EventArgs e)
        {
            StoreWP3PProcessIdInRegistry(false);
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
            Kernel.OutputDebugString(HttpContext.Current.Request.Url.ToString() + Environment.NewLine);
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
            StoreWP3PProcessIdInRegistry(true);
        }
    }
}
