/*
 * Streams a temporary export file to the browser when the query string carries an export id,
 * resolving the path from that id and a cookie id; requests without the id get an empty response.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;

using DVBLL;
using DVWEB;

public class Data : IHttpHandler, IRequiresSessionState
{

    public void ProcessRequest(HttpContext context)
    {
        if (DVQS.GetVemExportId(context.Request.QueryString) != null)
        {
            try
            {
                // A non-numeric id throws here and, like any later failure, is answered with the
                // exception message as HTML instead of the file.
                int nId = Convert.ToInt32(DVQS.GetVemExportId(context.Request.QueryString));
                String cookieID = DVQS.GetCookieID(context.Request.QueryString);

                string outFileName = DVMiscTools.GetTempFileFromVEMExportID(cookieID, nId);

                // Any value for this flag swaps the extension to .cub, which then drives the MIME
                // type, the download name and the path read.
                if (DVQS.GetForceCubExt(context.Request.QueryString) != null) outFileName = Path.ChangeExtension(outFileName, ".cub");

                context.Response.Clear();    
                context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(outFileName));
                context.Response.AddHeader("Content-Disposition", "filename=" + Path.GetFileName(outFileName));
                context.Response.WriteFile(outFileName);
            }
            catch (Exception ex)
            {
                context.Response.Clear();
                context.Response.ContentType = "text/html";
                context.Response.Write(ex.Message);
            }
        }
    }

    public bool IsReusable
    {
        get
        {
            return true;
        }
    }
    
}
