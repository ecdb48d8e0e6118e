/*
 * Produces OData error responses in XML. The template's m:message element is filled with the given
 * text or with an exception's message, optionally followed by its stack trace.
 */
using ZalviRo.Core;
using System;
using System.Security.Principal;
using System.Web;
using System.Xml;

namespace BelmeZa.OData
{
    public class Helpers
    {
        public static string GenerateODataErrorMessage(string msg)
        {
            // Used this to make IE9 happy: http://blogs.msdn.com/b/astoriateam/archive/2008/11/14/odata-errors-and-ie.aspx
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(_baseErrorMessage);
            var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            var m = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            nsmgr.AddNamespace("m", m);
            // The m prefix is bound to the metadata namespace so the XPath can reach the
            // namespaced message element.
            var node = xmlDoc.DocumentElement.SelectSingleNode("/m:error/m:message", nsmgr);
            // InnerText escapes markup characters, so a message containing < or & still yields
            // well-formed XML.
            node.InnerText = msg;

            return xmlDoc.InnerXml;
        }

        public static string GenerateODataErrorMessage(Exception ex, bool includeStackStrace = false)
        {
            string msg = ExceptionBase.GetMessage(true, ex, 3);
            // The stack trace is appended on a new line only when asked for and present.
            if (includeStackStrace && ex.StackTrace != null)
            {
                msg += System.Environment.NewLine;
                msg += ex.StackTrace;
            }
            return GenerateODataErrorMessage(msg);
        }

        static string _baseErrorMessage =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<m:error xmlns:m=""http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"">
	<m:code />
	<m:message xml:lang=""en-US""></m:message>
</m:error>	";
    }
}
