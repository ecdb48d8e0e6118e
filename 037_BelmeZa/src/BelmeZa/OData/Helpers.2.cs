/*
 * Builds OData error documents. The template is parsed, and the text is put into its m:message
 * element. The Exception overload turns the exception into text, adding the stack trace if asked,
 * and then passes that text to the string overload.
 */
using System;
using System.Xml;
using ZalviRo.Core;

namespace BelmeZa.OData
{
	public class Helpers
	{
		private static string _baseErrorMessage = @"<?xml version=""1.0"" encoding=""utf-8""?>
<m:error xmlns:m=""http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"">
	<m:code />
	<m:message xml:lang=""en-US""></m:message>
</m:error>	";
		public static string GenerateODataErrorMessage(string msg)
		{
			// OData Error message https://msdn.microsoft.com/en-us/library/ee473423.aspx
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(_baseErrorMessage);

			// The prefix must be registered with the same namespace URI as the template, or the
			// XPath below finds no node.
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
			string xmlns = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
			nsmgr.AddNamespace("m", xmlns);

			XmlNode messageNode = xmlDoc.DocumentElement.SelectSingleNode("/m:error/m:message", nsmgr);
			// Setting InnerText escapes characters such as '<' and '&', so any message text still
			// gives well-formed XML.
			messageNode.InnerText = msg;

			return xmlDoc.InnerXml;
		}
		public static string GenerateODataErrorMessage(Exception ex, bool includeStackStrace = false)
		{
			string msg = ExceptionBase.GetMessage(includeBaseType: true, ex: ex, separator: 3);
			// The stack trace is added only when the caller asks for it and the exception has one,
			// for example one that was never thrown.
			if (includeStackStrace && ex.StackTrace != null)
			{
				msg += Environment.NewLine;
				msg += ex.StackTrace;
			}
			return GenerateODataErrorMessage(msg);
		}
	}
}
