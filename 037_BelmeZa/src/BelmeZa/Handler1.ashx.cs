/*
 * Serves canned files from the application root: the metadata XML when a metadata query parameter
 * is present, otherwise a JSON file named by the file parameter, or test.json by default.
 */
using System;
using System.IO;
using System.Web;

namespace BelmeZa
{
    public class Handler1 : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            var metadata = context.Request.QueryString["metadata"];

            // Presence alone counts, so an empty ?metadata= still selects the metadata file.
            if (metadata != null)
            {
                Utils.SendFile(context, "test.METADATA.xml", "application/xml; charset=utf-8");
                return;
            }

            var fileName = context.Request.QueryString["file"];

            if (fileName == null)
            {
                fileName = "test";
            }

            // Rooted names, and names with a whole .. segment under either separator, get status
            // 400; a/../b is rejected while a..b passes.
            if (Path.IsPathRooted(fileName) || Array.IndexOf(fileName.Split('/', '\\'), "..") >= 0)
            {
                context.Response.StatusCode = 400;
                return;
            }

            Utils.SendFile(context, fileName + ".json", "application/json; odata=minimalmetadata; charset=utf-8");
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
