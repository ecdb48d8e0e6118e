/*
 * Sends the file named by the "p" request value from the App_Themes folder of the theme in
 * DWCookie.Theme, answering 403 when the mapped path falls outside that folder and 404 when the
 * file is missing or unnamed.
 */
using ZalviRo.Web;
using System;
using System.Web;

namespace DVWEB {
    public class ActiveTheme : IHttpHandler {

        public void ProcessRequest(HttpContext context) {
            var file = context.Request.Params["p"];
            if (!string.IsNullOrEmpty(file)) {
                file = System.IO.Path.Combine("~/App_Themes/" + DWCookie.Theme, file);
                try {
                    // Trimming and then appending one separator keeps a root such as Blue from
                    // matching a file under BlueDark.
                    var themeRoot = context.Server.MapPath("~/App_Themes/" + DWCookie.Theme).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                    file = context.Server.MapPath(file);
                    if (!file.StartsWith(themeRoot, StringComparison.OrdinalIgnoreCase)) {
                        context.Response.StatusCode = 403;
                    } else if (System.IO.File.Exists(file)) {
                        context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(System.IO.Path.GetExtension(file));
                        context.Response.TransmitFile(file);
                    } else {
                        context.Response.StatusCode = 404;
                    }
                } catch (HttpException) {
                    context.Response.StatusCode = 403;
                }
            } else {
                context.Response.StatusCode = 404;
            }
            context.Response.End();
        }

        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
