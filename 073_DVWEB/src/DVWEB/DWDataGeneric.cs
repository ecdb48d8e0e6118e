/*
 * Default handler for finished, failed and invalid outputs, with one method per outcome and
 * delivery mode: display, download and send. Successful outputs are streamed straight from disk
 * with a MIME type taken from the file extension, a Content-length, and a Content-Disposition
 * whose filename form depends on the browser. Failures are rethrown for display and download but
 * written as plain text for send. An invalid output makes the browser reload the same URL, except
 * for send, which gets a not-found text. Subclasses override the success paths to transform the
 * file first.
 */
using ZalviRo.RENRINO.Project;
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace DVWEB
{	
	public class DWDataGeneric : IDWData
    {
        // The request's address is written into a script: characters that would end the script
        // are escaped.
        private static readonly Newtonsoft.Json.JsonSerializerSettings HtmlSafeJson = new Newtonsoft.Json.JsonSerializerSettings { StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeHtml };

        /// <summary>
        /// Reads infFile as an XML info document. When its root document holds a filemask element,
        /// the page child (if any) is set to the page number, and the filemask's whole text, page
        /// included, becomes a path relative to infFile's folder. Example: the text 'rep', a page
        /// child and the text '.xml' give rep1.xml for page 1. Returns null without a filemask; the
        /// change is never saved to infFile.
        /// </summary>
        static public string GetPagePath(string infFile, int page)
        {
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, Load fetches no external DTD or entity.
            xDoc.XmlResolver = null;
            xDoc.Load(infFile);
            XmlNode xpageNum = xDoc.SelectSingleNode("/document/filemask");
            if (xpageNum != null)
            {
                XmlNode n = xpageNum.SelectSingleNode("page");
                if (n != null)
                    n.InnerText = page.ToString();

                string strPath = xpageNum.InnerText;

                return Path.Combine(Path.GetDirectoryName(infFile), strPath);
            }
            return null;
        }

        /// <summary>
        /// Returns only the filename parameter, and callers add the disposition type before it. IE
        /// 7 and 8 get a percent-encoded plain filename, Safari gets the raw name, and every other
        /// browser gets the UTF-8 extended filename* form, e.g. 'é.pdf' becomes
        /// filename*=UTF-8''%C3%A9.pdf.
        /// </summary>
        protected string GetContentDispositionFileName(HttpContext context, string filename)
        {
            if (context.Request.Browser.Browser == "IE" &&
                (context.Request.Browser.Version == "7.0" ||
                context.Request.Browser.Version == "8.0"))
                return "filename=" + Uri.EscapeDataString(filename);

            if (context.Request.Browser.Browser == "Safari")
                return "filename=" + filename;
                
            return "filename*=UTF-8''" + Uri.EscapeDataString(filename);;
        }

        public virtual void SuccessDisplay(HttpContext context, string outputPath)
        {
            FileInfo fileInfo = new FileInfo(outputPath);
            context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(fileInfo.Extension);
            context.Response.AddHeader("Content-length", fileInfo.Length.ToString());
            // No disposition type precedes the filename here, unlike download and send.
            context.Response.AddHeader("Content-Disposition", GetContentDispositionFileName(context, fileInfo.Name));
            context.Response.TransmitFile(outputPath);
        }

        public virtual void SuccessDownload(HttpContext context, string outputPath)
        {
            FileInfo fileInfo = new FileInfo(outputPath);

            // When a format is requested, an output whose folder holds more than one file is
            // refused with CannotExport; only single-file outputs are transmitted that way.
            if (DVBLL.DVQS.GetFormat(context.Request.QueryString) != null &&
                fileInfo.Directory.GetFiles().Length > 1)
                throw new NotImplementedException(Resources.Resources.CannotExport);

            context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(fileInfo.Extension);
            context.Response.AddHeader("Content-length", fileInfo.Length.ToString());
            context.Response.AddHeader("Content-Disposition", "attachment; " + GetContentDispositionFileName(context, fileInfo.Name));
            context.Response.TransmitFile(outputPath);
        }

        public virtual void SuccessSend(HttpContext context, string outputPath)
        {
            FileInfo fileInfo = new FileInfo(outputPath);
            context.Response.ContentType = ZalviRo.Web.MimeMapping.GetMimeType(fileInfo.Extension);
            context.Response.AddHeader("Content-length", fileInfo.Length.ToString());
            // inline lets the browser render the file while still proposing a name.
            context.Response.AddHeader("Content-Disposition", "inline; " + GetContentDispositionFileName(context, fileInfo.Name));
            context.Response.TransmitFile(outputPath);
        }

        public virtual void ErrorDisplay(HttpContext context, Exception ex)
        {
            // throw ex rethrows the same exception object, with its stack trace restarted here.
            throw ex;
        }

        public virtual void ErrorDownload(HttpContext context, Exception ex)
        {
            throw ex;
        }

        /// <summary>
        /// Send callers receive the exception message as a plain-text body instead of an exception.
        /// </summary>
        public virtual void ErrorSend(HttpContext context, Exception ex)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(ex.Message);
        }

        /// <summary>
        /// Answers with a minimal XHTML page whose script replaces the current history entry with
        /// the same raw URL, path and query included, so the browser requests it again without
        /// adding a back-button step.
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
        /// Send callers get the not-found text as plain text instead of a reload page.
        /// </summary>
        public virtual void InvalidSend(HttpContext context, string outputPath)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(DVBLL.DVDocHelper.doc_error_file_not_found);
        }
    }
}
