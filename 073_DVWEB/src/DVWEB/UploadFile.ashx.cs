/*
 * Accepts file uploads and answers in JSON. Each file of a POST is passed, with the query string,
 * to FileManager.UploadFile. Success returns {"success":"1"}, and any exception returns
 * {"success":"0"} with its message.
 */
using System;
using System.Web;

namespace DVWEB
{
    /// <summary>
    /// Summary description for UploadFile
    /// </summary>
    public class UploadFile : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                string output;
                // Non-POST requests upload nothing but still get success 1.
                if (context.Request.HttpMethod == "POST")
                {
                    var qs = context.Request.QueryString;
                    var n = context.Request.Files.Count;
                    // Files are handled in posted order. An exception on one stops the loop, so
                    // the later files are not passed.
                    for (int i = 0; i < n; i++)
                    {

                        FileManager.UploadFile(context.Request.Files[i], context.Request.QueryString);
                    }

                }

                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                output = js.Serialize(new { success = "1" });
                context.Response.ContentType = "application/json";
                context.Response.Write(output);
            }
            catch (Exception ex)
            {
                // The error message is sent to the client. The content type is set here again
                // because the try block may have thrown before setting it.
                System.Web.Script.Serialization.JavaScriptSerializer js2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                string output2 = js2.Serialize(new { success = "0", message = ex.Message });
                context.Response.ContentType = "application/json";
                context.Response.Write(output2);
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
