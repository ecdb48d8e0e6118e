/*
 * Sends a finished output file back to the browser, or reports a failure, for three kinds of
 * request: display, download and send. The IDWData members come in pairs of success, error and
 * invalid handlers. Each success handler sets the MIME type from the file extension, sets the
 * length and a Content-Disposition header built by GetContentDispositionFileName, then streams the
 * file. The invalid handlers for display and download return a page that reloads the same address.
 * GetPagePath separately turns an XML descriptor into the file path of one page.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using ZalviRo.Web;
using MimeMapping = ZalviRo.Web.MimeMapping;
using DVBLL;
namespace DVWEB
{
    public class DWDataGeneric : IDWData
    {
        #region Public/Protected Methods

        // The request's address is written into a script: characters that would end the script
        // are escaped.
        private static readonly Newtonsoft.Json.JsonSerializerSettings HtmlSafeJson = new Newtonsoft.Json.JsonSerializerSettings { StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeHtml };

        /// <summary>
        /// Loads the XML descriptor at infFile, puts the page number into the page node under
        /// /document/filemask, and joins the resulting mask text to the descriptor's folder.
        /// InnerText joins all child text, so a mask such as "p&lt;page/&gt;.png" with page 3 gives
        /// "p3.png". Returns null when there is no filemask node.
        /// </summary>
        public static string GetPagePath(string infFile, int page)
        {
            XmlDocument docxml = new XmlDocument();
            // With no resolver, external entities and DTDs named in the descriptor are not
            // fetched.
            docxml.XmlResolver = null;
            docxml.Load(infFile);
            XmlNode nodeFileMask = docxml.SelectSingleNode("/document/filemask");
            if (nodeFileMask != null)
            {
                XmlNode nodePage = nodeFileMask.SelectSingleNode("page");
                if (nodePage != null)
                {
                    nodePage.InnerText = page.ToString();
                }
                string filemask = nodeFileMask.InnerText;
                string pathBase = Path.GetDirectoryName(infFile);
                return Path.Combine(pathBase, filemask);
            }
            return null;
        }

        /// <summary>
        /// Builds only the filename parameter of Content-Disposition, chosen by browser. IE 7.0 and
        /// 8.0 get a percent-escaped plain filename, Safari gets the name unescaped, and any other
        /// browser gets the UTF-8 extended form, so "a b.pdf" becomes "filename*=UTF-8''a%20b.pdf".
        /// </summary>
        protected string GetContentDispositionFileName(HttpContext context, string filename)
        {
            if (context.Request.Browser.Browser == "IE")
            {
                if (context.Request.Browser.Version == "7.0" || context.Request.Browser.Version == "8.0")
                {
                    return "filename=" + Uri.EscapeDataString(filename);
                }
            }
            if (context.Request.Browser.Browser == "Safari")
            {
                return "filename=" + filename;
            }
            return "filename*=UTF-8''" + Uri.EscapeDataString(filename);
        }

        #endregion

        #region IDWData Interface's members

        public virtual void SuccessDisplay(HttpContext context, string outputPath)
        {
            FileInfo fileInfo = new FileInfo(outputPath);
            context.Response.ContentType = MimeMapping.GetMimeType(fileInfo.Extension);
            context.Response.AddHeader("Content-length", fileInfo.Length.ToString());
            // No disposition type is put before the filename, so the browser chooses whether to
            // show or save the file.
            context.Response.AddHeader("Content-Disposition", GetContentDispositionFileName(context, fileInfo.Name));
            context.Response.TransmitFile(outputPath);
        }

        public virtual void SuccessDownload(HttpContext context, string outputPath)
        {
            FileInfo fileInfo = new FileInfo(outputPath);
            // When the query string names an export format, the file must be alone in its folder;
            // any other file next to it makes the export fail with CannotExport.
            if (DVQS.GetFormat(context.Request.QueryString) != null)
            {
                if (fileInfo.Directory.GetFiles().Length > 1)
                    throw new NotImplementedException(Resources.Resources.CannotExport);
            }
            context.Response.ContentType = MimeMapping.GetMimeType(fileInfo.Extension);
            context.Response.AddHeader("Content-length", fileInfo.Length.ToString());
            context.Response.AddHeader("Content-Disposition", "attachment; " + GetContentDispositionFileName(context, fileInfo.Name));
            context.Response.TransmitFile(outputPath);
        }

        public virtual void SuccessSend(HttpContext context, string outputPath)
        {
            FileInfo fileInfo = new FileInfo(outputPath);
            context.Response.ContentType = MimeMapping.GetMimeType(fileInfo.Extension);
            context.Response.AddHeader("Content-length", fileInfo.Length.ToString());
            // "inline" asks the browser to show the file instead of saving it.
            context.Response.AddHeader("Content-Disposition", "inline; " + GetContentDispositionFileName(context, fileInfo.Name));
            context.Response.TransmitFile(outputPath);
        }

        /// <summary>
        /// Display and download errors are not written into the response; the exception goes back
        /// to the caller.
        /// </summary>
        public virtual void ErrorDisplay(HttpContext context, Exception ex)
        {
            throw ex;
        }

        public virtual void ErrorDownload(HttpContext context, Exception ex)
        {
            throw ex;
        }

        /// <summary>
        /// For send requests the error message is returned as plain text.
        /// </summary>
        public virtual void ErrorSend(HttpContext context, Exception ex)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(ex.Message);
        }

        /// <summary>
        /// Returns a page whose script reloads the requested address with location.replace, which
        /// adds no history entry. outputPath is not used.
        /// </summary>
        public virtual void InvalidDisplay(HttpContext context, string outputPath)
        {
            context.Response.ContentType = "text/html";
            context.Response.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n");
            context.Response.Write("<html>\n<head>\n<script type=\"text/javascript\">\n");
            context.Response.Write("window.location.replace(");
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(context.Request.RawUrl, HtmlSafeJson));
            context.Response.Write(");\n");
            context.Response.Write("</script>\n</head>\n<body></body>\n</html>");
        }
        
        /// <summary>
        /// Same reload page as InvalidDisplay.
        /// </summary>
        public virtual void InvalidDownload(HttpContext context, string outputPath)
        {
            context.Response.ContentType = "text/html";
            context.Response.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n");
            context.Response.Write("<html>\n<head>\n<script type=\"text/javascript\">\n");
            context.Response.Write("window.location.replace(");
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(context.Request.RawUrl, HtmlSafeJson));
            context.Response.Write(");\n");
            context.Response.Write("</script>\n</head>\n<body></body>\n</html>");
        }

        /// <summary>
        /// Send requests get a plain-text file-not-found message in place of a reload.
        /// </summary>
        public virtual void InvalidSend(HttpContext context, string outputPath)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(DVDocHelper.doc_error_file_not_found);
        }

        #endregion
    }
}
