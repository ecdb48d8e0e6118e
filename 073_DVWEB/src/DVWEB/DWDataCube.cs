/*
 * Serves a prepared XHTML cube page after editing it, rather than the raw file. SuccessDisplay
 * loads the page as XML and edits its head in a fixed order. First it adds a base element pointing
 * at the page's own URL folder, so relative links resolve there. Then it adds a script assigning
 * the page URL to d7cube.g_strHTMhref, and it rewrites the d7cube.js script source to the
 * application's copy. The edited document is written back as text; sending reuses display and
 * download is refused.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using System.Xml;

namespace DVWEB
{
    public class DWDataCube : DWDataGeneric
    {
        /// <summary>
        /// Appends a new script element as the last child of head on each call, so it follows the
        /// scripts already in head; the head element must exist in the XHTML namespace.
        /// </summary>
        void AddOrReplaceDocumentPathXHTML(XmlDocument xmlDoc, string docpath)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

            XmlNode n = xmlDoc.SelectSingleNode("/hh:html/hh:head", nsmgr);

            XmlElement s = xmlDoc.CreateElement("script", "http://www.w3.org/1999/xhtml");
            n.AppendChild(s);
            s.SetAttribute("type", "text/javascript");
            s.InnerText = $"\r\nd7cube.g_strHTMhref = '{docpath}';";
        }
        /// <summary>
        /// Reuses an existing base element, or creates one as head's first child so it comes before
        /// any URL it affects; its href attribute is then overwritten with basref.
        /// </summary>
        void AddOrReplaceBaseRefXHTML(XmlDocument xmlDoc, string basref)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

            XmlNode n = xmlDoc.SelectSingleNode("/hh:html/hh:head", nsmgr);

            XmlElement xbase = (XmlElement)xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base", nsmgr);
            XmlNode xbasehref = xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base/@href", nsmgr);
            if (xbase == null)
            {
                xbase = xmlDoc.CreateElement("base", "http://www.w3.org/1999/xhtml");
                n.InsertBefore(xbase, n.FirstChild);
                xbase.SetAttribute("href", "");
                xbase.SetAttribute("target", "_self");
                xbasehref = xbase.SelectSingleNode("@href", nsmgr);
            }

            xbasehref.InnerText = basref;
        }
        /// <summary>
        /// Requires a script in head whose src is exactly 'd7cube.js'; that attribute's value is
        /// replaced by cubepath.
        /// </summary>
        void ReplaceD7CubeJS(XmlDocument xmlDoc, string cubepath)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

            XmlNode n = xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:script[@src='d7cube.js']/@src", nsmgr);

            n.InnerText = cubepath;
        }

        public override void SuccessDisplay(HttpContext context, string outputPath)
        {
            string d = DWDisplay.GetHttpUrl(context, outputPath);

            var mime = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(outputPath));

            string outputUri = ZalviRo.ZalviroUri.GetSchemeUserPaswordHostPortAndPath(d);

            Uri uri = new Uri(outputUri);
            var last = uri.Segments.Last();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(outputPath);

            AddOrReplaceBaseRefXHTML(xmlDoc, outputUri.Replace(last, ""));
            AddOrReplaceDocumentPathXHTML(xmlDoc, outputUri);
            // The app-relative path is resolved against the application root, e.g.
            // /site/dvtools/script/d7cube.js when the app runs under /site.
            ReplaceD7CubeJS(xmlDoc, VirtualPathUtility.ToAbsolute("~/dvtools/script/d7cube.js"));

            context.Response.ContentType = "text/html";
            // AcceptTypes is null when the request sends no Accept header; only a browser listing
            // application/xhtml+xml exactly gets that type, and all others get text/html.
            if (context.Request.AcceptTypes != null &&
                Array.IndexOf(context.Request.AcceptTypes, "application/xhtml+xml") > -1) // xhtml browser
                context.Response.ContentType = "application/xhtml+xml";

            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            context.Response.Write(xmlDoc.OuterXml);
        }

        public override void SuccessSend(HttpContext context, string outputPath)
        {
            SuccessDisplay(context, outputPath);
        }

        public override void SuccessDownload(HttpContext context, string outputPath)
        {
            // A cube page cannot be downloaded; the request fails with the CannotExport resource
            // message.
            throw new NotImplementedException(Resources.Resources.CannotExport);
        }
    }
}
