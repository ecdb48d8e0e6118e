/*
 * Serves static files from the web application's root folder over HTTP, with responses marked as
 * uncacheable. Handler1 picks either a fixed XML metadata file or a JSON file named by the query.
 * It answers 404 for names that resolve outside the root, then hands the name to Utils.SendFile.
 * SendFile resolves the name against the root, writes headers through AddHeaders and streams the
 * file. testResponse writes a fixed plain-text body, and Utils also holds the header, encoding and
 * Content-Disposition helpers that SendFile and other callers share.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.IO;
using System.Web.SessionState;
using System.Web.Configuration;
using ZalviRo.Core.Win32;
using ZalviRo.Configuration.Common;

namespace BelmeZa
{
    public class Handler1 : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // Any non-null metadata value, even an empty one as in ?metadata=, selects the
            // metadata file and ignores any file parameter.
            string metadata = context.Request.QueryString["metadata"];

            if (metadata != null)
            {
                Utils.SendFile(context, "test.METADATA.xml", "application/xml; charset=utf-8");
                return;
            }

            string file = context.Request.QueryString["file"];
            // Without a file parameter the handler serves test.json; the .json suffix is always
            // appended, so ?file=orders serves orders.json.
            if (file == null)
                file = "test";
            // The check runs on the same name that SendFile later resolves against the root, so a
            // value such as ../web.config gives a 404 and no file.
            if (!IsInsideApplicationFolder(context, file + ".json"))
            {
                context.Response.StatusCode = 404;
                return;
            }
            Utils.SendFile(context, file + ".json", "application/json; odata=minimalmetadata; charset=utf-8");
        }

        /// <summary>
        /// Resolves the root and the joined name to absolute paths, which collapses .. segments,
        /// then compares them as prefixes, ignoring case.
        /// </summary>
        private static bool IsInsideApplicationFolder(HttpContext context, string fileName)
        {
            string baseFolder = Path.GetFullPath(context.Server.MapPath("~/"));
            // The trailing separator matters: with root C:\site\ the name ..\site2\a.json resolves
            // to C:\site2\a.json and is refused, whereas a bare C:\site prefix would accept it.
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFolder += Path.DirectorySeparatorChar;
            string fullName = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            return fullName.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }

    }

    public class testResponse : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {

            context.Response.ContentType = "text/plain";

            var response = context.Response;

            var source = new MemoryStream();
            var writer = source;
            byte[] data;

            data = Encoding.UTF8.GetBytes("hello");
            // The count 5 equals the UTF-8 byte length of "hello"; changing the text requires
            // changing the count too.
            writer.Write(data, 0, 5);

            // Writing leaves the position at the end of the stream; without rewinding, CopyTo
            // would copy nothing.
            source.Position = 0;
            source.CopyTo(response.OutputStream);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
    public static class Utils
    {
        internal static void AddHeader(this HttpResponse response, string name, string value, bool tryAvoidDuplicates)
        {
            // Response.Headers can be read only under the integrated pipeline, so in classic mode
            // the duplicate check is skipped and the header is always added.
            if (HttpRuntime.UsingIntegratedPipeline && tryAvoidDuplicates)
            {
                if (!string.IsNullOrWhiteSpace(response.Headers[name]))
                    return; // a header with this name already exists
            }
            response.AddHeader(name, value);
        }


        /// <summary>
        /// Returns false without removing anything in classic mode; true means removal was
        /// attempted, not that the header existed.
        /// </summary>
        internal static bool TryRemoveHeader(this HttpResponse response, string name)
        {
            if (!HttpRuntime.UsingIntegratedPipeline)
                return (false);

            response.Headers.Remove(name);

            return (true);

        }


        internal static string MyHTMLEncode(string s, string defaultStringForNull = "(null)")
        {
            if (s == null)
                s = defaultStringForNull;
            // Encoding comes first so the inserted <br/> tags are not escaped; e.g. "a b" plus a
            // newline plus "c" becomes "a&nbsp;b<br/>c".
            return (HttpUtility.HtmlEncode(s).Replace(Environment.NewLine, "<br/>").Replace(" ", "&nbsp;"));
        }

        internal static string GetContentDispositionFileName(HttpContext context, string filename)
        {


            // IE 7 and 8 get a percent-escaped plain filename parameter, Safari gets the raw name,
            // and all other browsers get the RFC 5987 form, e.g. "a b.json" becomes
            // filename*=UTF-8''a%20b.json.
            if (context.Request.Browser.Browser == "IE")
            {
                if (context.Request.Browser.Version == "7.0" || context.Request.Browser.Version == "8.0")
                {
                    return ("filename=" + Uri.EscapeDataString(filename));
                }
            }
            if (context.Request.Browser.Browser == "Safari")
            {
                return ("filename=" + filename);
            }
            return ("filename*=UTF-8''" + Uri.EscapeDataString(filename));


        }

        internal static void AddHeaders(HttpContext context, string contentType, string filePath = null)
        {
            // The no-cache headers and an Expires date in the past together keep the response from
            // being reused; tryAvoidDuplicates keeps values already set earlier in the pipeline.
            AddHeader(context.Response, "Cache-Control", "no-cache", true);
            AddHeader(context.Response, "Pragma", "no-cache", true);
            AddHeader(context.Response, "Expires", "Thu, 01 Dec 1994 16:00:00 GMT", true); // to get around proxies, see http://stackoverflow.com/questions/7675505/disable-http-caching-in-my-app-server
            // ContentType is assigned directly, so it replaces any earlier value, unlike the
            // headers added with duplicate avoidance.
            context.Response.ContentType = contentType;
            Utils.AddHeader(context.Response, "DataServiceVersion", "3.0", true);

            if (filePath != null)
            {
                // FileInfo.Length reads the size from disk, so a missing file throws here before
                // any body is sent.
                FileInfo fInfo = new FileInfo(filePath);
                AddHeader(context.Response, "Content-length", fInfo.Length.ToString(), true);
                AddHeader(context.Response, "Content-Disposition", GetContentDispositionFileName(context, fInfo.Name), true);
            }

        }
        internal static void AddJsonHeaders(HttpContext context)
        {
            Utils.AddHeaders(context, "application/json; charset=utf-8");
        }
        internal static void AddXmlHeaders(HttpContext context)
        {
            Utils.AddHeaders(context, "application/xml; charset=utf-8");
        }
        internal static void AddAtomHeaders(HttpContext context, bool feed = false)
        {
            AddHeaders(context, feed ?
                "application/atom+xml;type=feed;charset=utf-8" : "application/atom+xml; charset=utf-8");
        }
        internal static void AddJavaScriptHeaders(HttpContext context)
        {
            Utils.AddHeaders(context, "text/javascript; charset=utf-8");
        }

        internal static void SendFile(HttpContext context, string fileName, string contentType)
        {
            string fullName;
            // Rooted names are used unchanged; relative ones are joined to the application root,
            // e.g. test.json becomes <root>\test.json.
            if (System.IO.Path.IsPathRooted(fileName))
            {
                fullName = fileName;
            }
            else
            {
                fullName = context.Server.MapPath("~/");
                fullName = System.IO.Path.Combine(fullName, fileName);
            }
            // Headers have to be set before TransmitFile writes the body; Flush then pushes the
            // headers and file to the client.
            AddHeaders(context, contentType, fullName);
            context.Response.TransmitFile(fullName);
            context.Response.Flush();
        }
    }
}
