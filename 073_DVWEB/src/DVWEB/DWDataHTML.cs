/*
 * Renders XML report or pivot output as an HTML page on the server. SuccessDisplay picks the
 * requested page's file and loads it. Before transforming, it adds three things to the XML: a
 * baseref holding the output's URL folder, an xml-stylesheet instruction naming the shared
 * d7vision.xsl, and a webportal marker under general. It then applies that XSL from its mapped
 * disk path, inlines linked CSS from the output folder, adjusts some tags and writes UTF-8
 * text/html. Sending reuses display; download is refused.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using DVBLL;

namespace DVWEB
{
    public class DWDataHTML : DWDataGeneric
    {
        /// <summary>
        /// The app-relative path is used twice: as the stylesheet URL written into the XML and,
        /// mapped to disk, as the transform actually applied.
        /// </summary>
        static string XSL = "~/dvtools/xsl/d7vision.xsl";
        /// <summary>
        /// Keeps a single document-level xml-stylesheet instruction: an existing one has its data
        /// overwritten, otherwise a new one is placed before the root element.
        /// </summary>
        static void AddOrReplaceStyleSheet(XmlDocument xmlDoc, string urlstyle)
        {
            XmlProcessingInstruction xpi =
                (XmlProcessingInstruction)xmlDoc.SelectSingleNode("/processing-instruction('xml-stylesheet')");

            string data = string.Format("type=\"text/xsl\" href=\"{0}\"", urlstyle);

            if (xpi == null)
            {
                xpi = xmlDoc.CreateProcessingInstruction("xml-stylesheet", data);
                xmlDoc.InsertBefore(xpi, xmlDoc.DocumentElement);
            }
            else
            {
                xpi.Data = data;
            }
        }

        /// <summary>
        /// The root must be report or pivot; its baseref child is created if absent, then its text
        /// is set to basref.
        /// </summary>
        static void AddOrReplaceBaseRef(XmlDocument xmlDoc, string basref)
        {
            XmlNode n = xmlDoc.SelectSingleNode("/report");
            if (n == null)
                n = xmlDoc.SelectSingleNode("/pivot");

            XmlElement xbase = (XmlElement)n.SelectSingleNode("baseref");
            if (xbase == null)
            {
                xbase = xmlDoc.CreateElement("baseref");
                n.AppendChild(xbase);
            }

            xbase.InnerText = basref;
        }

        static void AddOrReplaceBaseRefHTML(XmlDocument xmlDoc, string basref)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

            XmlNode n = xmlDoc.SelectSingleNode("/hh:html/hh:head", nsmgr);

            XmlElement xbase = (XmlElement)xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base", nsmgr);
            XmlNode xbasehref = xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base/@href", nsmgr);
            if (xbase == null)
            {
                xbase = xmlDoc.CreateElement("hh", "base", "");
                n.InsertBefore(xbase, n.FirstChild);
                xbase.SetAttribute("href", "");
                xbase.SetAttribute("target", "_self");
                xbasehref = xbase.SelectSingleNode("@href", nsmgr);
            }

            xbasehref.InnerText = basref;
        }

        /// <summary>
        /// Requires a general element under the report or pivot root; only ensures an empty
        /// webportal element exists there and never changes an existing one.
        /// </summary>
        static void AddOrReplaceWebPortalMode(XmlDocument xmlDoc)
        {
            XmlNode n = xmlDoc.SelectSingleNode("/report");
            if (n == null)
                n = xmlDoc.SelectSingleNode("/pivot");

            XmlNode xgeneral = n.SelectSingleNode("general");
            XmlElement xwebportal = (XmlElement)xgeneral.SelectSingleNode("webportal");
            if (xwebportal == null)
            {
                xwebportal = xmlDoc.CreateElement("webportal");
                xgeneral.AppendChild(xwebportal);
            }
        }

        public override void SuccessDisplay(HttpContext context, string outputPath)
        {
            int pageNum = DVQS.GetPageNumber(context.Request.QueryString);
            // A page number of 0 means none was requested and the file at outputPath is used;
            // otherwise ReplaceNumFile builds that page's file name.
            string outputPage = pageNum != 0 ? DWDisplay.ReplaceNumFile(outputPath, pageNum.ToString()) : outputPath;

            var mime = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(outputPage));

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(outputPage);

            //apply transform
            string outputUri = ZalviRo.ZalviroUri.GetSchemeUserPaswordHostPortAndPath(DWDisplay.GetHttpUrl(context, outputPage));

            Uri uri = new Uri(outputUri);
            var last = uri.Segments.Last();

            AddOrReplaceBaseRef(xmlDoc, outputUri.Replace(last, ""));
            AddOrReplaceStyleSheet(xmlDoc, VirtualPathUtility.ToAbsolute(XSL));
            AddOrReplaceWebPortalMode(xmlDoc);

            // The XSL is read from disk for the transform, while the stylesheet instruction added
            // above carries only its URL.
            string xslPath = context.Server.MapPath(XSL);
            
            string result = XmlAndXslTransformer.ApplyXsl(xmlDoc, xslPath);

            // CSS links are resolved against the folder of outputPath.
            result = XmlAndXslTransformer.ReplaceCssLinkByInlineCss(result, Path.GetDirectoryName(outputPath));

            result = XmlAndXslTransformer.FixSomeHtmlTags(result);
            
            context.Response.ContentType = "text/html";
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            context.Response.Write(result);
        }

        public override void SuccessSend(HttpContext context, string outputPath)
        {
            SuccessDisplay(context, outputPath);
        }

        public override void SuccessDownload(HttpContext context, string outputPath)
        {
            // Transformed reports cannot be downloaded; the request fails with the CannotExport
            // message.
            throw new NotImplementedException(Resources.Resources.CannotExport);
        }
    }
}
