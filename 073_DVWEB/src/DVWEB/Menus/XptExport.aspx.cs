/*
 * Turns posted pivot data into an .xlsx file at a temporary path and then sends either that file
 * or an error back to the client. OnInit reads the "fileName" and "pivotData" form fields through
 * ProcessRequestSta, which has DWXPTExport load and write the workbook. Success or failure is
 * stored in Result, which lives in ViewState. EndProcessRequest reads Result afterwards and hands
 * the context to DWDataGeneric for a success or error download, so Result must be set before it
 * runs.
 */
namespace DVWEB.Menus
{
    using DVBLL;
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

using ControlDV = Zalviro.Web.UI.Controls.ImpStyleSheet;

    /// <summary>
    /// Holds the outcome of one export; ProcessRequestSta sets either OutputPath with a null Error,
    /// or Error with a null OutputPath.
    /// </summary>
    public class XPTExportAsyncResult
    {
        private HttpContext _context;
        private Exception _error;
        private string _outputPath;

        public HttpContext Context
        {
            get { return _context; }
        }

        public Exception Error
        {
            get { return _error; }
        }

        public string OutputPath
        {
            get { return _outputPath; }
        }

        internal XPTExportAsyncResult(HttpContext context, string outputPath, Exception error)
        {
            this._context = context;
            this._outputPath = outputPath;
            this._error = error;
        }
    }

    public partial class XptExport : System.Web.UI.Page, System.Web.IHttpAsyncHandler
    {
        /// <summary>
        /// Stored under the ViewState key "Result" and cast back on read, so it is null until
        /// ProcessRequestSta assigns it.
        /// </summary>
        protected XPTExportAsyncResult Result
        {
            get { return (XPTExportAsyncResult)this.ViewState["Result"]; }
            set { this.ViewState["Result"] = value; }
        }

        /// <summary>
        /// The export runs during OnInit, and CompleteRequest then asks ASP.NET to skip the
        /// remaining pipeline events once the handler finishes.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            ProcessRequestSta(this.Context);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        public new void ProcessRequest(HttpContext context)
        {
            base.ProcessRequest(context);
        }

        /// <summary>
        /// Any exception from getting the temp path, changing its extension or exporting is caught
        /// and kept in Result rather than thrown.
        /// </summary>
        public void ProcessRequestSta(HttpContext context)
        {
            var fileName = context.Request.Form["fileName"];
            var pivotData = context.Request.Form["pivotData"];

            try
            {
                var outputPath = Global.GetNewTempFile(fileName);
                // Replaces whatever extension the temp name had, e.g. "C:\temp\abc.tmp" becomes
                // "C:\temp\abc.xlsx".
                outputPath = System.IO.Path.ChangeExtension(outputPath, "xlsx");
                GenerateExcelFile(outputPath, pivotData);
                this.Result = new XPTExportAsyncResult(context, outputPath, null);
            }
            catch (Exception ex)
            {
                this.Result = new XPTExportAsyncResult(context, null, ex);
            }
        }

        #region IHttpAsyncHandler Members

        /// <summary>
        /// Delegates to the AspCompat pipeline, which runs the page on a single-threaded apartment
        /// thread.
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            return this.AspCompatBeginProcessRequest(context, cb, extraData);
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            var dwgeneric = new DWDataGeneric();

            // A non-null Error selects the error download; otherwise the stored OutputPath is
            // sent.
            if (this.Result.Error != null)
            {
                dwgeneric.ErrorDownload(this.Result.Context, this.Result.Error);
            }
            else
            {
                dwgeneric.SuccessDownload(this.Result.Context, this.Result.OutputPath);
                AspCompatEndProcessRequest(result);
            }
        }

        #endregion //IHttpAsyncHandler Members

        /// <summary>
        /// The pivot data is loaded first, then written to filePath as Excel.
        /// </summary>
        protected void GenerateExcelFile(string filePath, string pvtData)
        {
            DWXPTExport dwxptexport = new DWXPTExport();
            dwxptexport.LoadPivotData(pvtData);
            dwxptexport.ExportToExcel(filePath);
        }

        /// <summary>
        /// False gives each request its own instance, since Result is per-request state.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
