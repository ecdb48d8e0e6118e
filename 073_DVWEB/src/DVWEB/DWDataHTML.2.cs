/*
 * Turns generated report files into HTTP responses, with one DWDataGeneric subclass per output
 * kind overriding only the display, send, download, error or invalid hooks it needs. XML report
 * files are loaded with external resolution disabled and patched in place before being written
 * out; the patches add a base reference, a stylesheet instruction, script paths, a page title or
 * data-source URLs. Several kinds fill an HTML template from App_Data that points at the output
 * URL instead of sending the file itself. The JSON kinds wrap converted XML, or an exception
 * message, in a status object. XmlAndXslTransformer provides static helpers that run an XSL
 * transform, inline linked CSS and expand self-closing HTML tags.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using Microsoft.Win32;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVBLL;
using ZalviRo;
using ZalviRo.Web;
using ZalviRo.Web.Google.Visualization.DataSource;
using ZalviRo.DataFormat.Converters;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DVWEB {
    /// <summary>
    /// Stateless static helpers; the three regexes are compiled once and shared by every call.
    /// </summary>
    internal class XmlAndXslTransformer
    {
        /// <summary>
        /// Non-greedy, so it removes each DOCTYPE declaration only up to its first closing angle
        /// bracket.
        /// </summary>
        static Regex _docTypeRegex = new Regex(@"<!DOCTYPE[\s\S]*?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches a self-closing title that has at least one attribute; a bare title tag with no
        /// whitespace before the slash is left unchanged.
        /// </summary>
        static Regex _titleRegex = new Regex(@"<title\s+([^>]*)\s*/>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches only a self-closing script whose first attribute is exactly
        /// type="text/javascript" in double quotes; group 1 keeps the remaining attributes.
        /// </summary>
        static Regex _scriptRegex = new Regex(@"<script\s+type=""text/javascript""([^>]*)\s*/>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Loads and compiles the XSL file again on every call, then transforms the in-memory
        /// document and returns the whole output as one string.
        /// </summary>
        internal static string ApplyXsl(XmlDocument xmlDoc, string xslFilePath)
        {
            // Création d'un objet XmlReader pour le fichier XSL
            // Création d'un objet XmlWriter, puis transformation du fichier XML
            var xslt = new XslCompiledTransform();
            using (var f = new StreamReader(xslFilePath))
            {
                using (var xtFile = XmlReader.Create(f))
                {
                    xslt.Load(xtFile);
                }
            }

            using (var wr = new ZalviRo.Core.IO.Utf8StringWriter())
                using (XmlNodeReader nr = new XmlNodeReader(xmlDoc))
                {
                    xslt.Transform(nr, null, wr);

                    // Récupération du code HTML résultant
                    return wr.ToString();
                }
        }

        /// <summary>
        /// Resolver is null so the loaded file's DTD and external entities are not fetched; the
        /// loaded document is then passed to the overload above.
        /// </summary>
        internal static string ApplyXsl(string xmlFilePath, string xslFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            xmlDoc.Load(xmlFilePath);

            return ApplyXsl(xmlDoc, xslFilePath);
        }

        /// <summary>
        /// Expects well-formed XHTML. Every stylesheet link with a relative href is replaced by a
        /// style element holding the file's text, read from cssFilePath joined with the href; for
        /// example, href "css/a.css" with cssFilePath "C:\out" reads "C:\out\css\a.css". Links
        /// whose href is rooted or absent stay as they are.
        /// </summary>
        internal static string ReplaceCssLinkByInlineCss(string html, string cssFilePath)
        {
            // The DOCTYPE is dropped before LoadXml so parsing does not depend on the DTD; a
            // generic one is prepended again at the end.
            html = _docTypeRegex.Replace(html, string.Empty);

            var doc = new XmlDocument();
            doc.LoadXml(html);

            var manager = new XmlNamespaceManager(doc.NameTable);
            manager.AddNamespace("x", "http://www.w3.org/1999/xhtml");

            // Only links in the XHTML namespace match, so input whose elements are in no namespace
            // is returned with its links unchanged.
            foreach (XmlNode link in doc.SelectNodes("//x:link[@rel='stylesheet' and @type='text/css']", manager))
            {
                string href = link.Attributes["href"]?.Value;
                if (href != null && !Path.IsPathRooted(href))
                {
                    string CSSContent = File.ReadAllText(Path.Combine(cssFilePath, href));
                    XmlNode p = link.ParentNode;
                    // The style element is appended as the last child of the link's parent rather
                    // than in the link's position, so its order among the other head children can
                    // change.
                    p.RemoveChild(link);

                    var pipo = doc.CreateElement("style", "http://www.w3.org/1999/xhtml");
                    // Newlines around the CSS keep the rule text apart from the tags in the
                    // serialized output.
                    pipo.InnerText = "\n" + CSSContent + "\n";
                    p.AppendChild(pipo);
                }
            }

            html = doc.OuterXml;

            // Always prepends the HTML5 form of DOCTYPE, whatever DOCTYPE the input had.
            html = "<!DOCTYPE html>\n" + html;

            return html;
        }

        /// <summary>
        /// XML serializers write empty title and script elements as self-closing tags, which HTML
        /// parsers do not treat as closed. This rewrites them as open/close pairs; for example,
        /// &lt;script type="text/javascript" src="a.js"/&gt; becomes &lt;script
        /// type="text/javascript" src="a.js"&gt;&lt;/script&gt;.
        /// </summary>
        internal static string FixSomeHtmlTags(string html)
        {
            html = _titleRegex.Replace(html, @"<title $1></title>");
            html = _scriptRegex.Replace(html, @"<script type=""text/javascript""$1></script>");

            return html;
        }
    }

#region DWDataHTML
/// <summary>
/// Serves XML report output whose root element is report or pivot, shown through the d7vision XSL.
/// </summary>
public class DWDataHTML : DWDataGeneric {
    /// <summary>
    /// App-relative path used both ways: as a URL in the stylesheet instruction and as a disk path
    /// for the server-side transform.
    /// </summary>
    static string XSL = "~/dvtools/xsl/d7vision.xsl";

    /// <summary>
    /// Looks only for an xml-stylesheet instruction at document level. When none exists, one is
    /// inserted before the root element so that it stays in the prolog, where browsers look for it.
    /// </summary>
    private void AddOrReplaceStyleSheet(XmlDocument xmlDoc, string urlstyle) {
        XmlProcessingInstruction instruction = (XmlProcessingInstruction)xmlDoc.SelectSingleNode(
                                "/processing-instruction('xml-stylesheet')");
        string data = string.Format("type=\"text/xsl\" href=\"{0}\"", urlstyle);
        if (instruction == null) {
            instruction = xmlDoc.CreateProcessingInstruction("xml-stylesheet", data);

            xmlDoc.InsertBefore(instruction, xmlDoc.DocumentElement);
        }
        else {
            instruction.Data = data;
        }
    }

    #region BaseRef xmldoc
    /// <summary>
    /// Requires a report or pivot root element. Reuses an existing baseref child or appends a new
    /// one, then sets its text to the given URL.
    /// </summary>
    private void AddOrReplaceBaseRef(XmlDocument xmlDoc, string basref) {
        XmlNode root = xmlDoc.SelectSingleNode("/report");
        if (root == null) root = xmlDoc.SelectSingleNode("/pivot");

        XmlElement elementBase = (XmlElement)root.SelectSingleNode("baseref");
        if (elementBase == null) {
            elementBase = xmlDoc.CreateElement("baseref");
            root.AppendChild(elementBase);
        }
        elementBase.InnerText = basref;
    }
    #endregion

    #region BaseRef xhtmldoc
    /// <summary>
    /// Sets the href of the XHTML head's base element. When no base element exists, one is created
    /// as the first child of head with target _self.
    /// </summary>
    private void AddOrReplaceBaseRefHTML(XmlDocument xmlDoc, string basref) {
        XmlNamespaceManager xmlnsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        xmlnsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

        XmlNode nodeHead = xmlDoc.SelectSingleNode("/hh:html/hh:head", xmlnsmgr);

        XmlElement elementBase = (XmlElement)xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base", xmlnsmgr);

        XmlNode nodeHRef = xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base/@href", xmlnsmgr);

        if (elementBase == null) {
            elementBase = xmlDoc.CreateElement("hh", "base", "");
            nodeHead.InsertBefore(elementBase, nodeHead.FirstChild);
            elementBase.SetAttribute("href", "");
            elementBase.SetAttribute("target", "_self");

            nodeHRef = elementBase.SelectSingleNode("@href", xmlnsmgr);
        }

        nodeHRef.InnerText = basref;
    }
    #endregion

    #region AddOrReplaceWebPortalMode
    /// <summary>
    /// Ensures the general element under the report or pivot root has an empty webportal child. The
    /// element carries no content; only its presence matters. An existing one is left as is, and a
    /// missing general element makes this throw.
    /// </summary>
    private void AddOrReplaceWebPortalMode(XmlDocument xmlDoc) {
        XmlNode root = xmlDoc.SelectSingleNode("/report");
        if (root == null) root = xmlDoc.SelectSingleNode("/pivot");

        XmlNode nodeG = root.SelectSingleNode("general");

        XmlElement nodeWebPortal = (XmlElement)nodeG.SelectSingleNode("webportal");
        if (nodeWebPortal == null) {
            nodeWebPortal = xmlDoc.CreateElement("webportal");
            nodeG.AppendChild(nodeWebPortal);
        }
    }
    #endregion

    #region SuccessDisplay
    /// <summary>
    /// Page 0 means the output path itself; any other page number selects that page's file through
    /// DWDisplay.ReplaceNumFile.
    /// </summary>
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        int pageNumber = DVQS.GetPageNumber(context.Request.QueryString);

        string filePath = (pageNumber == 0) ? outputPath :
                    DWDisplay.ReplaceNumFile(outputPath, pageNumber.ToString());

        string strUrl = DWDisplay.GetHttpUrl(context, filePath);
        string ctype = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(filePath));

        string strnotauser = ZalviroUri.GetSchemeUserPaswordHostPortAndPath(strUrl);
        Uri uri = new Uri(strnotauser);
        string file = uri.Segments.Last();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filePath);

        AddOrReplaceBaseRef(xmlDoc, strnotauser.Replace(file, ""));
        AddOrReplaceStyleSheet(xmlDoc, VirtualPathUtility.ToAbsolute(XSL));
        AddOrReplaceWebPortalMode(xmlDoc);

        // IE receives HTML transformed on the server. All other browsers receive the patched XML
        // and apply the xml-stylesheet instruction themselves, so both paths depend on the three
        // patches above.
        if (context.Request.Browser.Browser == "IE") {
            //To apply XSLT to an XmlDocument object, you must first compile the Load method. 
            //You can then call the Transform method multiple times, 
            //supplying a different source document and XsltArgumentList each time. 
            XslCompiledTransform xsltHtml = new XslCompiledTransform();
            xsltHtml.Load(context.Server.MapPath(XSL));

            // IE 9 and later are given application/xhtml+xml; IE 8 and earlier get text/html.
            if (context.Request.Browser.MajorVersion > 8)
                context.Response.ContentType = "application/xhtml+xml";
            else
                context.Response.ContentType = "text/html";

            context.Response.ContentEncoding = Encoding.UTF8;

            // The using block flushes and disposes the writer once the transform has written to
            // the response.
            using (ZalviroXhtmlTextWriter tw = new ZalviroXhtmlTextWriter(context.Response.Output)) {
                xsltHtml.Transform(xmlDoc, null, tw);
            }
        }
        else {
            context.Response.ContentType = "text/xml";
            context.Response.ContentEncoding = Encoding.UTF8;
            xmlDoc.Save(context.Response.Output);
        }
    }
    #endregion

    #region SuccessSend
    /// <summary>
    /// Sending is the same as displaying for this kind.
    /// </summary>
    public override void SuccessSend(HttpContext context, string outputPath) {
        SuccessDisplay(context, outputPath);
    }
    #endregion

    #region SuccessDownload
    /// <summary>
    /// Export is not offered for this kind; the exception carries the localized CannotExport text
    /// to the caller.
    /// </summary>
    public override void SuccessDownload(HttpContext context, string outputPath) {
        throw new NotImplementedException(Resources.Resources.CannotExport);
    }
    #endregion
}
#endregion

#region DWDataCNDR
/// <summary>
/// Same as DWDataHTML, except that the page-1 file is preferred whenever GetPagePath finds one.
/// </summary>
public class DWDataCNDR : DWDataHTML {
    #region SuccessDisplay
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        // A null result means no page-1 file exists, and the path given is used unchanged.
        string pageOnePath = GetPagePath(outputPath, 1);
        if (pageOnePath != null) {
            base.SuccessDisplay(context, pageOnePath);
            return;
        }

        base.SuccessDisplay(context, outputPath);
    }
    #endregion

    #region SuccessSend
    public override void SuccessSend(HttpContext context, string outputPath) {
        SuccessDisplay(context, outputPath);
    }
    #endregion
}
#endregion

#region DWDataCube
/// <summary>
/// Serves XHTML cube output, patched so that its script loads the application's d7cube.js and knows
/// its own document URL.
/// </summary>
public class DWDataCube : DWDataGeneric {
    #region AddOrReplaceDocumentPathXHTML
    /// <summary>
    /// Always appends a new inline script at the end of head, which assigns the document URL to
    /// d7cube.g_strHTMhref; the URL is inserted between single quotes as given.
    /// </summary>
    private void AddOrReplaceDocumentPathXHTML(XmlDocument xmlDoc, string docpath) {
        //Add a namespace manager that provides support to handle namespaces
        XmlNamespaceManager xmlnsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        xmlnsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

        XmlNode nodeHead = xmlDoc.SelectSingleNode("/hh:html/hh:head", xmlnsmgr);

        //Add script node
        XmlElement elementScript = xmlDoc.CreateElement("script", "http://www.w3.org/1999/xhtml");
        nodeHead.AppendChild(elementScript);

        elementScript.SetAttribute("type", "text/javascript");
        elementScript.InnerText = string.Format("\r\nd7cube.g_strHTMhref = '{0}';", docpath);
    }
    #endregion

    #region AddOrReplaceBaseRefXHTML
    /// <summary>
    /// The base element is placed first in head so that every relative URL after it resolves
    /// against the output folder. It is created in the XHTML namespace so that the XPath lookups
    /// above find it.
    /// </summary>
    private void AddOrReplaceBaseRefXHTML(XmlDocument xmlDoc, string basref) {
        //Add a namespace manager that provides support to handle namespaces
        XmlNamespaceManager xmlnsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        xmlnsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

        //Load the XML Element to Node
        XmlNode nodeHead = xmlDoc.SelectSingleNode("/hh:html/hh:head", xmlnsmgr);

        //Try to Load the Base Reference Element to Node
        XmlElement elementBase = (XmlElement)xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base", xmlnsmgr);

        //Try to Load the Base Reference Attribute href to Node
        XmlNode nodeHRef = xmlDoc.SelectSingleNode("/hh:html/hh:head/hh:base/@href", xmlnsmgr);

        //Create the Node if does not exists
        if (elementBase == null) {
            elementBase = xmlDoc.CreateElement("base", "http://www.w3.org/1999/xhtml");
            nodeHead.InsertBefore(elementBase, nodeHead.FirstChild);

            elementBase.SetAttribute("href", "");
            elementBase.SetAttribute("target", "_self");

            nodeHRef = elementBase.SelectSingleNode("@href", xmlnsmgr);
        }

        nodeHRef.InnerText = basref;
    }
    #endregion

    #region ReplaceD7CubeJS
    /// <summary>
    /// Needs a head script whose src is exactly 'd7cube.js'; without one, nodeSrc is null and the
    /// assignment throws.
    /// </summary>
    private void ReplaceD7CubeJS(XmlDocument xmlDoc, string cubepath) {
        //Add a namespace manager that provides support to handle namespaces
        XmlNamespaceManager xmlnsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        xmlnsmgr.AddNamespace("hh", "http://www.w3.org/1999/xhtml");

        XmlNode nodeSrc = xmlDoc.SelectSingleNode(
            "/hh:html/hh:head/hh:script[@src='d7cube.js']/@src", xmlnsmgr);

        nodeSrc.InnerText = cubepath;
    }
    #endregion

    #region SuccessDisplay
    /// <summary>
    /// The three patches run in this order: base reference, document-path script, then the script
    /// source path. None of them depends on the result of another.
    /// </summary>
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string strUrl = DWDisplay.GetHttpUrl(context, outputPath);
        string ctype = ZalviRo.Web.MimeMapping.GetMimeType(Path.GetExtension(outputPath));

        string strnotauser = ZalviroUri.GetSchemeUserPaswordHostPortAndPath(strUrl);
        Uri uri = new Uri(strnotauser);
        string file = uri.Segments.Last();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null; //prevent resolving the XHTML DOCTYPE declaration for the entity "nbsp" 
        xmlDoc.Load(outputPath);

        AddOrReplaceBaseRefXHTML(xmlDoc, strnotauser.Replace(file, ""));
        AddOrReplaceDocumentPathXHTML(xmlDoc, strnotauser);
        ReplaceD7CubeJS(xmlDoc, VirtualPathUtility.ToAbsolute("~/dvtools/script/d7cube.js"));

        context.Response.ContentType = "text/html";
        // Content negotiation: defaults to text/html and switches to application/xhtml+xml only
        // when the request's Accept types list it exactly.
        if (context.Request.AcceptTypes != null &&
                Array.IndexOf(context.Request.AcceptTypes, "application/xhtml+xml") > -1) {
            context.Response.ContentType = "application/xhtml+xml";
        }

        context.Response.ContentEncoding = Encoding.UTF8;
        // OuterXml includes the DOCTYPE and any XML declaration that were loaded, so the page
        // keeps its XHTML prolog.
        context.Response.Write(xmlDoc.OuterXml);
    }
    #endregion

    #region SuccessSend
    public override void SuccessSend(HttpContext context, string outputPath) {
        SuccessDisplay(context, outputPath);
    }
    #endregion

    #region SuccessDownload
    public override void SuccessDownload(HttpContext context, string outputPath) {
        throw new NotImplementedException(Resources.Resources.CannotExport);
    }
    #endregion
}
#endregion

#region DWDataIFrame
/// <summary>
/// Instead of sending the output itself, returns the XMLReader.html template with an iframe that
/// loads the output file's URL.
/// </summary>
public class DWDataIFrame : DWDataGeneric {
    #region SuccessDisplay
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string pathApp = context.Server.MapPath("~/App_Data/XMLReader.html");
        string strUrl = DWDisplay.GetHttpUrl(context, outputPath);

        XmlDocument xmlTpl = new XmlDocument();
        xmlTpl.XmlResolver = null; //prevent resolving the XHTML DOCTYPE declaration for the entity "nbsp" 
        xmlTpl.Load(pathApp);

        XmlNamespaceManager nmg = new XmlNamespaceManager(xmlTpl.NameTable);
        // The prefix is bound to whatever namespace the template's root uses, so the XPath queries
        // work with or without the XHTML namespace.
        nmg.AddNamespace("ns", xmlTpl.DocumentElement.NamespaceURI);

        XmlNode nodeTitle = xmlTpl.SelectSingleNode("/ns:html/ns:head/ns:title", nmg);
        if (nodeTitle != null) nodeTitle.InnerText = DWDisplay.BuildPageTitle(Path.GetFileNameWithoutExtension(outputPath));

        XmlNodeList nodesFrames = xmlTpl.SelectNodes("/ns:html/ns:body/ns:div/ns:iframe/@src", nmg);
        // Only the src of the first matching iframe is set; a template without one is sent
        // unchanged apart from its title.
        if (nodesFrames.Count > 0) {
            nodesFrames[0].InnerText = strUrl;
        }

        context.Response.ContentType = "text/html";
        context.Response.ContentEncoding = Encoding.UTF8;
        xmlTpl.Save(context.Response.Output);
    }
    #endregion
}
#endregion

#region DWDataXML
/// <summary>
/// Displays through the iframe template inherited from DWDataIFrame, but refuses download.
/// </summary>
public class DWDataXML : DWDataIFrame {
    #region SuccessDownload
    public override void SuccessDownload(HttpContext context, string outputPath) {
        throw new NotImplementedException(Resources.Resources.CannotExport);
    }
    #endregion
}
#endregion

#region DWDataCNDC
/// <summary>
/// Iframe display, preferring the page-1 file when GetPagePath returns one.
/// </summary>
public class DWDataCNDC : DWDataXML {
    #region SuccessDisplay
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string pageOnePath = GetPagePath(outputPath, 1);
        if (pageOnePath != null) {
            base.SuccessDisplay(context, pageOnePath);
            return;
        }

        base.SuccessDisplay(context, outputPath);
    }
    #endregion

    #region SuccessSend
    public override void SuccessSend(HttpContext context, string outputPath) {
        SuccessDisplay(context, outputPath);
    }
    #endregion
}
#endregion

#region DWDataGCD
/// <summary>
/// Serves Google Visualization data-source output. With a request object, send, error and invalid
/// results go out as data-source responses; when it is null, each hook falls back to the base
/// behaviour.
/// </summary>
public class DWDataGCD : DWDataGeneric {
    private DataSourceRequest _dsRequest;

    #region Constructor
    public DWDataGCD(DataSourceRequest dsRequest) {
        _dsRequest = dsRequest;
    }
    #endregion

    #region SuccessDisplay
    /// <summary>
    /// Fills the GCDReader.html template so that its first inline script defines g_datasource_url
    /// as the output URL.
    /// </summary>
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string pathApp = context.Server.MapPath(@"~\App_Data\GCDReader.html");
        string strUrl = DWDisplay.GetHttpUrl(context, outputPath);

        XmlDocument xmlTpl = new XmlDocument();
        xmlTpl.XmlResolver = null; //prevent resolving the XHTML DOCTYPE declaration for the entity "nbsp" 
        xmlTpl.Load(pathApp);

        XmlNamespaceManager nmg = new XmlNamespaceManager(xmlTpl.NameTable);
        nmg.AddNamespace("ns", xmlTpl.DocumentElement.NamespaceURI);

        XmlNode nodeTitle = xmlTpl.SelectSingleNode("/ns:html/ns:head/ns:title", nmg);
        if (nodeTitle != null) nodeTitle.InnerText = DWDisplay.BuildPageTitle(Path.GetFileNameWithoutExtension(outputPath));

        XmlNodeList nodesScript = xmlTpl.SelectNodes("/ns:html/ns:head/ns:script[not(@src)]", nmg);
        if (nodesScript.Count > 0) {
            // The script text becomes "\r\n//<![CDATA[\r\nvar g_datasource_url = "...";\r\n//]]>".
            // The CDATA markers sit after JavaScript line comments, so a script engine ignores
            // them while the XML stays well-formed.
            nodesScript[0].InnerText = "\r\n//";
            nodesScript[0].AppendChild(xmlTpl.CreateCDataSection(string.Format(
                    "\r\nvar g_datasource_url = \"{0}\";\r\n//", strUrl)));
        }

        context.Response.ContentType = "text/html";
        context.Response.ContentEncoding = Encoding.UTF8;
        xmlTpl.Save(context.Response.Output);
    }
    #endregion

    #region SuccessSend
    public override void SuccessSend(HttpContext context, string outputPath) {
        if (_dsRequest != null) {
            DataSourceResponse dsResponse = new DataSourceResponse(_dsRequest.Parameters);

            // With a query, the query is run against the output file and its result is sent. Any
            // exception from the run is sent back as an error response instead of being thrown.
            if (_dsRequest.Query != null) {
                try {
                    dsResponse.Send(context.Response, _dsRequest.Query.Execute(outputPath));
                }
                catch (Exception ex) {
                    dsResponse.Send(context.Response, ex);
                    return;
                }
            }
            else {
                // With no query, the file's raw text is sent as the response body.
                dsResponse.Send(context.Response, File.ReadAllText(outputPath));
                return;
            }
        }
        else {
            base.SuccessSend(context, outputPath);
        }
    }
    #endregion

    #region ErrorSend
    public override void ErrorSend(HttpContext context, Exception ex) {
        if (_dsRequest != null) {
            DataSourceResponse dsResponse = new DataSourceResponse(_dsRequest.Parameters);
            dsResponse.Send(context.Response, ex);
            return;
        }

        base.ErrorSend(context, ex);
    }
    #endregion

    #region InvalidSend
    public override void InvalidSend(HttpContext context, string outputPath) {
        if (_dsRequest != null) {
            DataSourceResponse dsResponse = new DataSourceResponse(_dsRequest.Parameters);
            // A missing output file is reported to the data-source client as a file-not-found
            // error.
            dsResponse.Send(context.Response, new Exception(DVDocHelper.doc_error_file_not_found));
            return;
        }

        base.InvalidSend(context, outputPath);
    }
    #endregion
}
#endregion

#region DWDataPTD
/// <summary>
/// Serves pivot-table data through the PTDReader.html template. The template's first inline script
/// receives the output URL and, for .xpt requests, a URL back to the query handler.
/// </summary>
public class DWDataPTD : DWDataGeneric {
    #region SuccessDisplay
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string pathApp = context.Server.MapPath(@"~\App_Data\PTDReader.html");
        string strUrl = DWDisplay.GetHttpUrl(context, outputPath);

        string relpath = DVQS.GetRelativePath(context.Request.QueryString);
        string pivotTableUrl = "";
        // The extension test is case-insensitive. For any other relative path, g_pivottable_url
        // stays an empty string.
        if (!string.IsNullOrEmpty(relpath) && ".xpt" == Path.GetExtension(relpath).ToLower()) {
            // Parsing the query string's text gives a modifiable copy, because Request.QueryString
            // itself is read-only.
            NameValueCollection qsDict = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
            DVQS.RemoveExec(qsDict);
            DVQS.RemoveFormat(qsDict);
            // Example: for ?path=a.xpt&exec=1 the URL is the absolute Query.ashx path plus a query
            // string rebuilt after DVQS.RemoveExec and DVQS.RemoveFormat, so the link targets the
            // handler without those parameters.
            pivotTableUrl = VirtualPathUtility.ToAbsolute("~/Menus/Query.ashx") + DVQS.BuildQS(qsDict);
        }

        XmlDocument xmlTpl = new XmlDocument();
        xmlTpl.XmlResolver = null; //prevent resolving the XHTML DOCTYPE declaration for the entity "nbsp" 
        xmlTpl.Load(pathApp);

        XmlNamespaceManager nmg = new XmlNamespaceManager(xmlTpl.NameTable);
        nmg.AddNamespace("ns", xmlTpl.DocumentElement.NamespaceURI);

        XmlNode nodeTitle = xmlTpl.SelectSingleNode("/ns:html/ns:head/ns:title", nmg);
        if (nodeTitle != null) nodeTitle.InnerText = DWDisplay.BuildPageTitle(Path.GetFileNameWithoutExtension(outputPath));

        XmlNodeList nodesScript = xmlTpl.SelectNodes("/ns:html/ns:head/ns:script[not(@src)]", nmg);
        if (nodesScript.Count > 0) {
            // Uses the same comment-wrapped CDATA layout as the GCD template, now with two
            // variables.
            string sJs = string.Format("\r\nvar g_datasource_url = \"{0}\";\r\nvar g_pivottable_url = \"{1}\";\r\n//", strUrl, pivotTableUrl);
            nodesScript[0].InnerText = "\r\n//";
            nodesScript[0].AppendChild(xmlTpl.CreateCDataSection(sJs));
        }

        context.Response.ContentType = "text/html";
        context.Response.ContentEncoding = Encoding.UTF8;
        xmlTpl.Save(context.Response.Output);
    }
    #endregion
}
#endregion

#region DWDataWQ
/// <summary>
/// Handles only the invalid cases. Each returns a small fixed HTML page with the localized
/// SelectWebQueryArea message instead of output.
/// </summary>
public class DWDataWQ : DWDataGeneric {
    #region GetContent
    private string GetContent(HttpContext context) {
        // A DVLanguage cookie sets both thread cultures before the resource text is read, so the
        // message comes out in that language. An unknown culture name makes the CultureInfo
        // constructor throw.
        HttpCookie cookieLanguage = context.Request.Cookies["DVLanguage"];
        if (cookieLanguage != null && !string.IsNullOrEmpty(cookieLanguage.Value)) {
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(cookieLanguage.Value);
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        StringBuilder builder = new StringBuilder();

        builder.Append("<html><head><title>Web Integration</title>");
        builder.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
        builder.Append("</head><body><table><tr><td>");
        builder.Append(Resources.Resources.SelectWebQueryArea);
        builder.Append("</td></tr></table></body></html>");

        return builder.ToString();
    }
    #endregion

    #region InvalidDisplay
    public override void InvalidDisplay(HttpContext context, string outputPath) {
        string content = GetContent(context);
        string filename = Path.GetFileName(outputPath);

        context.Response.ContentType = "text/html";
        // The length is the UTF-8 byte count, not the character count, so accented text in the
        // localized message is counted in full.
        context.Response.AddHeader("Content-length", Encoding.UTF8.GetByteCount(content).ToString());
        // For display, the disposition holds only the file-name part, with no inline or attachment
        // type.
        context.Response.AddHeader("Content-Disposition", GetContentDispositionFileName(context, outputPath));
        context.Response.Write(content);
    }
    #endregion

    #region InvalidDownload
    public override void InvalidDownload(HttpContext context, string outputPath) {
        string content = GetContent(context);
        string filename = Path.GetFileName(outputPath);

        context.Response.ContentType = "text/html";
        context.Response.AddHeader("Content-length", Encoding.UTF8.GetByteCount(content).ToString());
        // For download, the attachment type asks the browser to save the page as a file.
        context.Response.AddHeader("Content-Disposition", "attachment; " + GetContentDispositionFileName(context, outputPath));
        context.Response.Write(content);
    }
    #endregion

    #region InvalidSend
    public override void InvalidSend(HttpContext context, string outputPath) {
        string content = GetContent(context);
        string filename = Path.GetFileName(outputPath);

        context.Response.ContentType = "text/html";
        context.Response.AddHeader("Content-length", Encoding.UTF8.GetByteCount(content).ToString());
        // For send, the inline type asks the browser to show the page.
        context.Response.AddHeader("Content-Disposition", "inline; " + GetContentDispositionFileName(context, outputPath));
        context.Response.Write(content);
    }
    #endregion
}
#endregion

#region DWDataXmlToJson
/// <summary>
/// Base for the JSON-backed viewers. _dataName is the key under which converted data is sent, and
/// _appPath is the viewer template shown on display.
/// </summary>
public class DWDataXmlToJson : DWDataGeneric {
    private string _dataName;
    private string _appPath;

    public DWDataXmlToJson(string dataName, string appPath) {
        _dataName = dataName;
        _appPath = appPath;
    }

    #region Send
    /// <summary>
    /// Writes the JSON object straight to the response output with the text/javascript content
    /// type.
    /// </summary>
    private void Send(HttpContext context, JObject json) {
        context.Response.ContentType = "text/javascript";

        using (JsonWriter writer = new JsonTextWriter(context.Response.Output)) {
            json.WriteTo(writer);
        }
    }
    #endregion

    #region SuccessDisplay
    /// <summary>
    /// Display sends only the viewer template with its title set; the viewer gets the data by a
    /// separate send.
    /// </summary>
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string pathApp = context.Server.MapPath(_appPath);

        XmlDocument xmlTpl = new XmlDocument();
        xmlTpl.XmlResolver = null; //prevent resolving the XHTML DOCTYPE declaration for the entity "nbsp" 
        xmlTpl.Load(pathApp);

        XmlNamespaceManager nmg = new XmlNamespaceManager(xmlTpl.NameTable);
        nmg.AddNamespace("ns", xmlTpl.DocumentElement.NamespaceURI);

        XmlNode nodeTitle = xmlTpl.SelectSingleNode("/ns:html/ns:head/ns:title", nmg);

        if (nodeTitle != null) 
            nodeTitle.InnerText = DWDisplay.BuildPageTitle(Path.GetFileName(outputPath));

        context.Response.ContentType = "text/html";
        context.Response.ContentEncoding = Encoding.UTF8;
        xmlTpl.Save(context.Response.Output);
    }
    #endregion

    #region SuccessDownload
    public override void SuccessDownload(HttpContext context, string outputPath) {
        throw new NotImplementedException(Resources.Resources.CannotExport);
    }
    #endregion

    #region SuccessSend
    /// <summary>
    /// Sends {"status":"ok", &lt;_dataName&gt;: converted}. The XML file is converted to JSON, and
    /// JRaw embeds that JSON as is rather than as a quoted string; for DWDataXGC the key is
    /// "dashboard".
    /// </summary>
    public override void SuccessSend(HttpContext context, string outputPath) {
        ZalviRo.DataFormat.Converters.JsonConverter converter = new ZalviRo.DataFormat.Converters.JsonConverter();

        JObject result = new JObject();
        result.Add("status", new JValue("ok"));

        using (TextReader reader = new StreamReader(outputPath)) {
            string jsonConvert = converter.Convert(reader, DataFormatType.Xml);
            result.Add(_dataName, new JRaw(jsonConvert));
        }

        Send(context, result);
    }
    #endregion

    #region ErrorSend
    /// <summary>
    /// Sends {"status":"error","errors":[{"reason":"other","message":&lt;exception message&gt;}]},
    /// the same envelope as the success case.
    /// </summary>
    public override void ErrorSend(HttpContext context, Exception ex) {
        JObject errorObj = new JObject();
        errorObj.Add("reason", new JValue("other"));
        errorObj.Add("message", new JValue(ex.Message));

        JArray errors = new JArray();
        errors.Add(errorObj);

        JObject result = new JObject();
        result.Add("status", new JValue("error"));
        result.Add("errors", errors);

        Send(context, result);
    }
    #endregion

    #region InvalidSend
    /// <summary>
    /// A missing output file becomes the standard error envelope with the file-not-found message.
    /// </summary>
    public override void InvalidSend(HttpContext context, string outputPath) {
        ErrorSend(context, new Exception(DVDocHelper.doc_error_file_not_found));
    }
    #endregion
}
#endregion

#region DWDataXGC
/// <summary>
/// JSON viewer for dashboards: data under "dashboard", page XGCReader.html.
/// </summary>
public class DWDataXGC : DWDataXmlToJson {
    public DWDataXGC() : base("dashboard", @"~\App_Data\XGCReader.html") { }
}
#endregion

#region DWDataXPT
/// <summary>
/// JSON viewer for pivot tables: data under "pivottable", page XPTReader.html.
/// </summary>
public class DWDataXPT : DWDataXmlToJson {
    public DWDataXPT() : base("pivottable", @"~\App_Data\XPTReader.html") { }
}
#endregion

#region DWDataPreview
/// <summary>
/// Returns the output XML for the browser to render with xmldata.xsl.
/// </summary>
public class DWDataPreview : DWDataGeneric {
    #region SuccessDisplay
    public override void SuccessDisplay(HttpContext context, string outputPath) {
        string xslurl = VirtualPathUtility.ToAbsolute(@"~/dvtools/xsl/xmldata.xsl");

        XmlDocument xmlDoc = new XmlDocument();

        //prevent resolving the XHTML DOCTYPE declaration for the entity "nbsp" 
        xmlDoc.XmlResolver = null;

        xmlDoc.Load(outputPath);

        string data = string.Format("type=\"text/xsl\" href=\"{0}\"", xslurl);
        // A new xml-stylesheet instruction is always inserted before the root element. Any
        // instruction already in the file stays in place ahead of it.
        xmlDoc.InsertBefore(xmlDoc.CreateProcessingInstruction("xml-stylesheet", data), xmlDoc.DocumentElement);

        context.Response.ContentType = "text/xml";
        context.Response.ContentEncoding = Encoding.UTF8;
        xmlDoc.Save(context.Response.Output);
    }
    #endregion
}
#endregion
}
