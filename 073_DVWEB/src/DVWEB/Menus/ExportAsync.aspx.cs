/*
 * Generates an Excel file from posted pivot data and hands it back as a download. During page
 * init, ProcessRequestSta reads the form fields "fileName" and "pivotData", writes an .xlsx under
 * a new temp path and stores either that path or the exception in the ViewState-backed Result.
 * EndProcessRequest later reads Result to send the file or an error response, so init must run
 * before the end callback. The async begin and end calls go through the page's ASP-compat helpers.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using DVBLL;
using System.Xml.Serialization;

namespace DVWEB.Menus
{
    /// <summary>
    /// Carries one export outcome: an output path with a null error on success, or a null path with
    /// the exception that stopped the export.
    /// </summary>
    public class XPTExportAsyncResult
    {
        private HttpContext _context = null;
        private Exception _error = null;
        private string _outputPath = null;
        public HttpContext Context { get { return _context; } }
        public Exception Error { get { return _error; } }
        public string OutputPath { get { return _outputPath; } }
        internal XPTExportAsyncResult(HttpContext context, string outputPath, Exception error)
        {
            _context = context;
            _outputPath = outputPath;
            _error = error;
        }
    }

    public class XptExport : System.Web.UI.Page, System.Web.IHttpAsyncHandler
    {
        /// <summary>
        /// Held in ViewState so the value set during init is still there when EndProcessRequest
        /// reads it in the same request.
        /// </summary>
        protected XPTExportAsyncResult Result
        {
            get { return (XPTExportAsyncResult)ViewState["Result"]; }
            set { ViewState["Result"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            ProcessRequestSta(Context);
            // Marks the request complete so ASP.NET skips the remaining pipeline events once the
            // handler returns.
            Context.ApplicationInstance.CompleteRequest();
        }

        public new void ProcessRequest(HttpContext context)
        {
            base.ProcessRequest(context);
        }

        public void ProcessRequestSta(HttpContext context)
        {
            string fileName;
            string pivotData;

            fileName = context.Request.Form["fileName"];
            pivotData = context.Request.Form["pivotData"];

            try
            {
                string filePath;

                filePath = Global.GetNewTempFile(fileName);
                // Only the extension is replaced: a temp name such as "report.tmp" becomes
                // "report.xlsx".
                filePath = Path.ChangeExtension(filePath, "xlsx");

                GenerateExcelFile(filePath, pivotData);
                Result = new XPTExportAsyncResult(context, filePath, null);


            }
            catch (Exception ex)
            {
                // Any failure in naming or generation is kept for EndProcessRequest instead of
                // propagating from OnInit.
                Result = new XPTExportAsyncResult(context, null, ex);
            }
        }

        #region Implementation of IHttpAsyncHandler

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            return AspCompatBeginProcessRequest(context, cb, extraData);
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            DWDataGeneric dwdg = new DWDataGeneric();
            // On error the method returns early, so AspCompatEndProcessRequest runs only after a
            // successful download.
            if (Result.Error == null)
            {
                dwdg.SuccessDownload(Result.Context, Result.OutputPath);
            }
            else
            {
                dwdg.ErrorDownload(Result.Context, Result.Error);
                return;
            }

            AspCompatEndProcessRequest(result);
        }
        #endregion
        
        protected void GenerateExcelFile(string filePath, string pvtData)
        {            
            DWXPTExport dwe = new DWXPTExport();
            dwe.LoadPivotData(pvtData);//create serialized pivot object from string
            dwe.ExportToExcel(filePath);
        }

        #region IHttpHandler Members

        public new bool IsReusable
        {
            get { return false; }
        }

        #endregion
    }

}
