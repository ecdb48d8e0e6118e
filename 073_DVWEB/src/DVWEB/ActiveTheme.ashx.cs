/*
 * Serves a static file from the active theme's folder under ~/App_Themes, given a path relative to
 * that folder in the "p" request parameter. The theme name comes from DWCookie.Theme. The combined
 * path is mapped to disk and is served only if the theme folder lies inside the themes root and
 * the file lies inside the theme folder. The file is sent with a content type chosen by its
 * extension. The response is 403 for a path outside those folders or one that MapPath rejects with
 * HttpException, and 404 for a missing parameter or file.
 */
using System;
using System.IO;
using System.Web;
using ZalviRo.Web;

namespace DVWEB
{
    public class ActiveTheme : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string relativePath = context.Request.Params["p"];
            if (!string.IsNullOrEmpty(relativePath))
            {
                string themeFolder = "~/App_Themes/" + DWCookie.Theme;
                relativePath = Path.Combine(themeFolder, relativePath);
                try
                {
                    string themesRoot = context.Server.MapPath("~/App_Themes");
                    string themeRoot = context.Server.MapPath(themeFolder);
                    relativePath = context.Server.MapPath(relativePath);
                    if (!IsInsideFolder(themesRoot, themeRoot) || !IsInsideFolder(themeRoot, relativePath))
                        context.Response.StatusCode = 403;
                    else if (File.Exists(relativePath))
                    {
                        context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(relativePath));
                        context.Response.TransmitFile(relativePath);
                    }
                    else
                        context.Response.StatusCode = 404;
                }
                catch (HttpException)
                {
                    context.Response.StatusCode = 403;
                }
            }
            else
                context.Response.StatusCode = 404;
            context.Response.End();
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // A single separator is added after the trimmed root so that a sibling folder cannot
            // pass as inside it. For example, "C:\T\Blue\" is not a prefix of "C:\T\Blue2\x.css",
            // even though "C:\T\Blue" is.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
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
