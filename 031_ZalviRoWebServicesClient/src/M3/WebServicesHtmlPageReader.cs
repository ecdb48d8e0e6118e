/*
 * Downloads an HTML page listing WSDL addresses, parses it as XML and returns one entry per table
 * cell whose text contains "?wsdl", using the first cell of that row as the heading. The public
 * Get fetches the page with the given credentials, strips the doctype line and hands the text to
 * the private overloads, which turn it into a stream and run the XPath query.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using ZalviRo.dordelix.IO;
using System.IO;

namespace ZalviRo.Web.Services.Client.M3
{
	//class to read the HTML page with the wsdl list from M3 server
	public class WebServicesHtmlPageReader
	{
		public class WebService
		{
			public string WsdlUri { get; set; }
			public string Heading { get; set; }
			public XmlNode WsdlXmlNode { get; set; }
		}

		public class Data
		{
			public string WsdlsListUri { get; set; }
			public IReadOnlyList<WebService> WebServices { get; set; }
		}

		public Data Get(string uri, ICredentials credentials)
		{
			WebRequest wr = WebRequest.Create(uri);
			wr.Credentials = credentials;
			WebResponse resp = wr.GetResponse();
			StreamReader sr = new StreamReader(resp.GetResponseStream());
			string html = sr.ReadToEnd();
			sr.Close();
			resp.Close();
			string html1 = html.Replace
				("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">", String.Empty);
			List<WebService> l = this.Get(html1);
			return new Data() { WsdlsListUri = uri, WebServices = l.AsReadOnly() };
		}

		private List<WebService> Get(Stream stream)
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			xmldoc.Load(stream);
			// Matches only tr elements directly under table (no tbody), and element names are
			// compared case-sensitively.
			string xpath = @"/html/body/table/tr/td[contains(.,'?wsdl')]";
			XmlNodeList nl = xmldoc.SelectNodes(xpath);
			List<WebService> l = new List<WebService>();
			foreach (XmlNode node in nl)
			{
				//node will be the td node
				string heading = string.Empty;
				// If the matching cell is itself the first cell of its row, the heading equals the
				// WSDL address.
				heading = node.ParentNode.ChildNodes[0].InnerText;
				l.Add(new WebService() { Heading = heading, WsdlUri = node.InnerText, WsdlXmlNode = node });
			}
			return l;
		}

		private List<WebService> Get(string s)
		{
			return Get(ZalviRo.dordelix.IO.Streams.CreateStreamFromString(s));
		}
	}
}
