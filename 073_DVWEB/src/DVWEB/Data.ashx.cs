/*
 * HTTP handler that sends an exported file to the browser when the query string carries an export
 * id: it resolves the temp file from the cookie id and export id, can swap the extension to .cub,
 * and sends the file with a MIME type chosen by its extension. Any failure replaces the response
 * with the exception message as HTML; requests without an export id get an empty response.
 */
using System;
using System.Transactions;
using System.IO;
using System.Web;

using ZalviRo;
using ZalviRo.Configuration.Common;
using ZalviRo.Core;
using DVBLL;

namespace DVWEB
{
    public class Data : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest (HttpContext context)
        {
            if (DVQS.GetVemExportId(context.Request.QueryString) != null)
            {
                try
                {
                    int intVemExportId = Convert.ToInt32(DVQS.GetVemExportId(context.Request.QueryString));

                    string fn = DVMiscTools.GetTempFileFromVEMExportID(DVQS.GetCookieID(context.Request.QueryString), intVemExportId);
                    if (DVQS.GetForceCubExt(context.Request.QueryString) != null) { fn = Path.ChangeExtension(fn, ".cub"); }

                    context.Response.Clear();
                    context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(fn));
                    context.Response.AddHeader("Content-Disposition", "filename=" + Path.GetFileName(fn));
                    context.Response.WriteFile(fn);

                }
                catch(Exception ex)
                {
                    context.Response.Clear();
                    context.Response.ContentType = "text/html";
                    context.Response.Write(ex.Message);
                }
            }
        }
 
        public bool IsReusable {
            get {
                return true;
            }
        }
    }
}
