/*
 * Test page reached after Authorize obtains an access token. Using the session's access token, it
 * lists datasets, uploads App_Data/pbix/WebFormsTest1.pbix under its file name, and waits for a
 * report of that name to appear. It then lists datasets again and flushes progress text after each
 * stage. Each helper builds its own PowerBIRestClient for the configured tenant and sets the
 * access token on it. Any exception ends the run, and its message is written to the page.
 */
using System;
using System.IO;
using System.Threading;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.OAuth2.Client.Common;
using DVBLL;


namespace DVWEB.oauth2.Client
{
    public class UsePBIApi : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // With output buffered, each Flush below sends the finished stages to the browser
            // while the slower calls still run.
            Response.BufferOutput = true;
            Response.Headers.Add("Content-Encoding", "identity");

            try
            {
                // A session without token data throws here, and the catch writes it out as an
                // error.
                string accessToken = Global.PowerBITokenManager.GetTokenDataFromSession(this).AccessToken;

                Response.Write("<hr />");
                Response.Write("GetDatasets() 1");
                Response.Write("<br />");
                Response.Flush();
                IPBIDataset[] datasets = GetDatasets(accessToken);
                foreach (IPBIDataset pbiDataset in datasets)
                {
                    // Names come from the service, so they are HTML-encoded before being written
                    // into the page.
                    Response.Write(Server.HtmlEncode(pbiDataset.name + "\t" + pbiDataset.ToString()));
                    Response.Write("<br />");
                }

                // Test uploading PBIX
                Response.Write("<hr />");
                Response.Write("UploadPBIX()");
                Response.Write("<br />");
                Response.Flush();
                string filePath = Server.MapPath("~/App_Data/pbix/WebFormsTest1.pbix");
                // "~/App_Data/pbix/WebFormsTest1.pbix" gives the import name "WebFormsTest1",
                // which WaitForPBIXToBeAvailable then looks up as a report name.
                string importName =
                    Path.GetFileNameWithoutExtension(filePath);
                string ret = UploadPBIX(accessToken, filePath, importName);
                Response.Write(ret);
                Response.Flush();

                Response.Write("WaitForPBIXToBeAvailable()");
                Response.Write("<br />");
                WaitForPBIXToBeAvailable(accessToken, importName);

                Response.Write("<hr />");
                Response.Write("GetDatasets() 2");
                Response.Write("<br />");
                Response.Flush();
                datasets = GetDatasets(accessToken);
                foreach (IPBIDataset pbiDataset in datasets)
                {
                    Response.Write(Server.HtmlEncode(pbiDataset.name + "\t" + pbiDataset.ToString()));
                    Response.Write("<br />");
                }

                Response.Flush();
            }
            catch (Exception ex)
            {
                Response.Write("Error: " + ex.Message);
            }
        }

        private IPBIDataset[] GetDatasets(string accessToken, string groupId = null)
        {
            string tenantId = Authorize.GetPowerBITenantId(this);
            var client = new PowerBIRestClient(tenantId)
            {
                AccessToken = accessToken
            };

            return client.GetDatasets(groupId);
        }

        private string UploadPBIX(string accessToken, string filePath, string importName, string groupId = null)
        {
            string tenantId = Authorize.GetPowerBITenantId(this);
            var client = new PowerBIRestClient(tenantId)
            {
                AccessToken = accessToken
            };

            return client.UploadPBIX(filePath, importName);
        }

        /// <summary>
        /// After a one-second wait it tries the lookup at most five times, 200 ms apart. The
        /// counter starts at 5 and prints left tries 4, 3, 2, 1, 0; the loop stops when --counter
        /// reaches 0, so the longest wait is about 2 seconds plus lookup time.
        /// </summary>
        private void WaitForPBIXToBeAvailable(string accessToken, string importName, string groupId = null)
        {
            string tenantId = Authorize.GetPowerBITenantId(this);
            var client = new PowerBIRestClient(tenantId)
            {
                AccessToken = accessToken
            };

            Thread.Sleep(1000);

            IPBIReport report = null;
            int counter = 5;
            do
            {
                Response.Write("WaitForPBIXToBeAvailable: left tries = " + (counter - 1) + "<br/>");
                Response.Flush();
                if (report == null)
                {
                    report = client.LookupReport(importName, groupId);
                }

                if (report != null)
                {
                    break;
                }

                Thread.Sleep(200);
            } while (--counter > 0);

            // When no report was found after the last try, the exception is written out by
            // Page_Load's catch.
            if (report == null)
            {
                throw new Exception(
                    "The [" + importName + "] (" + importName + ") is not yet available in Power BI Web. Please try again.");
            }
        }

        private string Me(string accessToken)
        {
            string tenantId = Authorize.GetPowerBITenantId(this);
            var client = new PowerBIRestClient(tenantId)
            {
                AccessToken = accessToken
            };

            return client.Me();
        }
    }
}
