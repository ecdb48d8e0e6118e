/*
 * Wraps a list of entity type descriptions in an EDM model and renders that model either as an
 * AtomPub service document or as an EDMX schema. The private constructor does all of the building
 * through EdmModelBuilder. It passes the builder three dictionaries, and the two indexers later
 * read from those same dictionaries. The static From methods and CreateCopyWithNS each create an
 * instance through that constructor, so each instance gets its own builder run and its own
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Microsoft.Data.Edm.Csdl;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm.Validation;

using ZalviRo.MS.OData.Metadata.InfraStructure;

using ZalviRo.MS.OData.Data;

using System.Collections.Concurrent;

namespace ZalviRo.MS.OData.Metadata
{
	public class Model 
	{
		public string NameSpace { get; private set; }
		/// <summary>
		/// The reference is stored, not copied. The service document, ToString and CreateCopyWithNS
		/// therefore all read whatever the caller's list holds at the time of the call.
		/// </summary>
		private IList<IEntityTypeInfo> _entitiesTypeInfo;

		public EdmModel EdmModel { get; private set; }
		public EdmEntityContainer Container { get; private set; }

		/// <summary>
		/// These three dictionaries are handed to EdmModelBuilder in the constructor. The indexers
		/// look up in the same instances, so they return what the builder stored there.
		/// </summary>
		private Dictionary<IEntityTypeInfo, EdmEntityType> _mapEntityTypeToEdmEntityType = new Dictionary<IEntityTypeInfo, EdmEntityType>();
		private Dictionary<EdmEntityType, IEntityTypeInfo> _mapEdmEntityTypeToEntityType = new Dictionary<EdmEntityType, IEntityTypeInfo>();
		private Dictionary<EdmEntityType, EdmEntitySet> _mapEdmEntityTypeToEdmEntitySet = new Dictionary<EdmEntityType, EdmEntitySet>();

		public static string DotWFVDot1ToDotSvc(string nameSpace)
		{
			// Example: "Orders.wfv.1" becomes "Orders.svc". A name without ".wfv.1" comes back
			// unchanged, and Replace is case-sensitive and rewrites every occurrence.
			return nameSpace.Replace(".wfv.1", ".svc");
		}

		public static string DotWFVSlash1ToDotSvc(string nameSpace)
		{
			// URL form of the same rewrite: "Orders.wfv/1/" becomes "Orders.svc/".
			return nameSpace.Replace(".wfv/1", ".svc");
		}

		/// <summary>
		/// Template for SerializeServiceDocument. It is parsed again on every call, its xml:base is
		/// overwritten with the request URL, and collections are appended inside workspace after
		/// the title.
		/// </summary>
		private string _entitiesCollectionBaseDocument = 
@"<?xml version=""1.0"" encoding=""utf-8""?>
<service xmlns=""http://www.w3.org/2007/app"" xmlns:atom=""http://www.w3.org/2005/Atom"" xml:base=""http://localhost:21915/odata"">
<workspace>
<atom:title type=""text"">DefaultContainer</atom:title>
</workspace>
</service>";

		private Model(string nameSpace, IList<IEntityTypeInfo> entitiesTypeInfo)
		{
			this._entitiesTypeInfo = entitiesTypeInfo;
			this.NameSpace = nameSpace;

			// NameSpace keeps the name as given, while the EDM schema is built under the ".svc"
			// form.
			nameSpace = DotWFVDot1ToDotSvc(NameSpace);

			EdmModelBuilder edmModelBuilder = new EdmModelBuilder(entitiesTypeInfo, nameSpace, this._mapEntityTypeToEdmEntityType, this._mapEdmEntityTypeToEntityType, this._mapEdmEntityTypeToEdmEntitySet);

			this.Container = edmModelBuilder.Container;
			this.EdmModel = edmModelBuilder.EdmModel;
		}

		/// <summary>
		/// Only the entity list is shared with this instance; the new model gets its own builder
		/// run and its own three dictionaries.
		/// </summary>
		public Model CreateCopyWithNS(string nameSpace)
		{
			Model model = new Model(nameSpace, _entitiesTypeInfo);

			return model;
		}

		/// <summary>
		/// A description that was not part of this model's list throws KeyNotFoundException.
		/// </summary>
		public EdmEntityType this[IEntityTypeInfo key]
		{
			get
			{
				return _mapEntityTypeToEdmEntityType[key];
			}
		}

		/// <summary>
		/// As with the other indexer, a missing key throws KeyNotFoundException.
		/// </summary>
		public EdmEntitySet this[EdmEntityType key]
		{
			get
			{
				return _mapEdmEntityTypeToEdmEntitySet[key];
			}
		}

		public static Model FromEntityTypeInfo(string nameSpace, IEntityTypeInfo entityTypeInfo)
		{
			var model = new Model(nameSpace, new IEntityTypeInfo[] {entityTypeInfo});

			return model;
		}

		public static Model FromEntitiesTypeInfo(string nameSpace, IList<IEntityTypeInfo> entitiesTypeInfo)
		{
			var model = new Model(nameSpace, entitiesTypeInfo);

			return model;
		}

		public string SerializeServiceDocument(string serviceUrl)
		{
			XmlDocument xmlDocumentBase = new XmlDocument();
			xmlDocumentBase.LoadXml(_entitiesCollectionBaseDocument);

			var namespaceManager = new XmlNamespaceManager(xmlDocumentBase.NameTable);

			// The "x" prefix is needed because the template's elements sit in the default app
			// namespace, and XPath cannot match a default namespace without a prefix.
			string workspaceNsUri = "http://www.w3.org/2007/app";
			string collectionNsUri = "http://www.w3.org/2005/Atom";

			namespaceManager.AddNamespace("x", workspaceNsUri);

			// The slash is added before the ".wfv/1" rewrite. That way both "…/Orders.wfv/1" and
			// "…/Orders.wfv/1/" end as "…/Orders.svc/", and the relative collection hrefs resolve
			// under it.
			if (!serviceUrl.EndsWith("/"))
			{
				serviceUrl += "/";
			}

			serviceUrl = DotWFVSlash1ToDotSvc(serviceUrl);

			// Currect URL provided by request may contain some issues (different url case)
			((XmlElement) xmlDocumentBase.DocumentElement).SetAttribute("xml:base", serviceUrl);

			XmlNode xmlNodeWorkspace = xmlDocumentBase.DocumentElement.SelectSingleNode("/x:service/x:workspace", namespaceManager);

			XmlElement xmlElementCollection, xmlElementAtomTitle;

			// One collection is added per entity description, in list order; href carries Name and
			// the title carries EncodedName.
			foreach (IEntityTypeInfo entityTypeInfo in _entitiesTypeInfo)
			{
				xmlElementCollection = xmlDocumentBase.CreateElement("collection", workspaceNsUri);

				((XmlElement) xmlElementCollection).SetAttribute("href", entityTypeInfo.Name);

				// Created in the Atom namespace so it serializes with the "atom" prefix already
				// declared on the root element.
				xmlElementAtomTitle = xmlDocumentBase.CreateElement("atom:title", collectionNsUri);

				((XmlElement) xmlElementAtomTitle).SetAttribute("type", "text");
				xmlElementAtomTitle.InnerText = entityTypeInfo.EncodedName;
				
				xmlElementCollection.AppendChild(xmlElementAtomTitle);

				xmlNodeWorkspace.AppendChild(xmlElementCollection);
			}

			var serviceDocumentContent = xmlDocumentBase.InnerXml;

			return serviceDocumentContent;
		}

		public void SerializeServiceDocument(string serviceUrl, Stream stream)
		{
			// Encoding.GetBytes writes UTF-8 without a byte order mark, and the stream is neither
			// flushed nor closed here.
			var serviceDocumentContent = SerializeServiceDocument(serviceUrl);
			
			var encoding = Encoding.UTF8;
			var buffer = encoding.GetBytes(serviceDocumentContent);
			
			stream.Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Shared by every overload that creates its own writer: UTF-8 and indented output.
		/// </summary>
		static readonly XmlWriterSettings _xmlWriterSettings = new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true };

		public void SerializeSchema(XmlWriter writer)
		{
			IEnumerable<EdmError> edmErrors = null;

			// The model is written in the OData EDMX form; on failure an exception is thrown and
			// Flush is skipped.
			if (!EdmxWriter.TryWriteEdmx(EdmModel, writer, EdmxTarget.OData, out edmErrors))
			{
				throw new Exception("TryWriteEdmx failed.");
			}

			writer.Flush();
		}

		public void SerializeSchema(StreamWriter sw)
		{
			// Disposing the XmlWriter leaves sw open by default, so the caller still owns it. With
			// a TextWriter target, the output encoding comes from sw rather than from the
			// settings.
			using (XmlWriter writer = XmlWriter.Create(sw, _xmlWriterSettings))
			{
				SerializeSchema(writer);
			}
		}

		public void SerializeSchema(Stream stream)
		{
			// The stream stays open after the XmlWriter is disposed, and the caller owns it.
			using (XmlWriter writer = XmlWriter.Create(stream, _xmlWriterSettings))
			{
				SerializeSchema(writer);
			}
		}

		public void SerializeSchema(StringBuilder sb)
		{
			using (XmlWriter writer = XmlWriter.Create(sb, _xmlWriterSettings))
			{
				SerializeSchema(writer);
			}
		}

		/// <summary>
		/// The using block in the StringBuilder overload completes the writer before ToString reads
		/// the text.
		/// </summary>
		public string SerializeSchema()
		{
			StringBuilder sb = new StringBuilder();
			SerializeSchema(sb);

			return sb.ToString();
		}

		public override string ToString()
		{
			// The namespace goes on the first line, then one line per entity description in list
			// order.
			StringBuilder sb = new StringBuilder(NameSpace + Environment.NewLine);
			foreach (IEntityTypeInfo entityTypeInfo in _entitiesTypeInfo)
			{
				sb.Append(entityTypeInfo.ToString() + Environment.NewLine);
			}

			return sb.ToString();
		}
	}
}
