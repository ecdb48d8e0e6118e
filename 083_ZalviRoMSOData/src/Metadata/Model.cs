/*
 * Wraps an EdmModel built from a list of entity descriptions and serializes it two ways: as an
 * Atom service document with one collection per entity, and as an EDMX schema. Instances come only
 * from the static factories. The private constructor hands three empty dictionaries to
 * EdmModelBuilder, which fills them, and the indexers then read those maps. NameSpace keeps the
 * name as given, while the EDM types get it with '.wfv.1' rewritten to '.svc'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Csdl;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm.Validation;
using System.Xml;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Metadata.InfraStructure;
using ZalviRo.RENRINO.Output;


namespace ZalviRo.MS.OData.Metadata
{
    public class Model
    {
    #region replaces
        /// <summary>
        /// Rewrites every occurrence anywhere in the string, e.g. 'a.wfv.1.b' becomes 'a.svc.b'.
        /// </summary>
        public static string DotWFVDot1ToDotSvc(string nameSpace)
        {
            return nameSpace.Replace(".wfv.1", ".svc");
        }
        public static string DotWFVSlash1ToDotSvc(string nameSpace)
        {
            return nameSpace.Replace(".wfv/1", ".svc");
        }
    #endregion replaces
        public string NameSpace { get; private set; }
        IList<IEntityTypeInfo> _entitiesTypeInfo;


        public EdmModel EdmModel { get; private set; }
        public EdmEntityContainer Container { get; private set; }

        /// <summary>
        /// Throws KeyNotFoundException for a description that was not in the list the model was
        /// built from.
        /// </summary>
        public EdmEntityType this[IEntityTypeInfo key]
        {
            get
            {
                return _mapEntityTypeToEdmEntityType[key];
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type that has no entity set in this model.
        /// </summary>
        public EdmEntitySet this[EdmEntityType key]
        {
            get
            {
                return _mapEdmEntityTypeToEdmEntitySet[key];
            }
        }
    
        Dictionary<IEntityTypeInfo, EdmEntityType> _mapEntityTypeToEdmEntityType = new Dictionary<IEntityTypeInfo, EdmEntityType>();
        Dictionary<EdmEntityType, IEntityTypeInfo> _mapEdmEntityTypeToEntityType = new Dictionary<EdmEntityType, IEntityTypeInfo>();
        Dictionary<EdmEntityType, EdmEntitySet> _mapEdmEntityTypeToEdmEntitySet = new Dictionary<EdmEntityType, EdmEntitySet>();

        static XmlWriterSettings _xmlWriterSettings = new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true };

        /// <summary>
        /// Template for the service document; SerializeServiceDocument overwrites xml:base and
        /// appends collections to the empty workspace.
        /// </summary>
        string _entitiesCollectionBaseDocument = @"<?xml version=""1.0"" encoding=""utf-8""?>
<service xmlns=""http://www.w3.org/2007/app"" xmlns:atom=""http://www.w3.org/2005/Atom"" xml:base=""http://localhost:21915/odata"">
<workspace>
<atom:title type=""text"">DefaultContainer</atom:title>
</workspace>
</service>";


        private Model(string nameSpace, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            _entitiesTypeInfo = entitiesTypeInfo;
            NameSpace = nameSpace;

            // Only the name passed to the builder is rewritten, e.g. 'sales.wfv.1' yields EDM
            // types in 'sales.svc' while NameSpace stays 'sales.wfv.1'.
            nameSpace = DotWFVDot1ToDotSvc(NameSpace);

            var edmModelBuilder = new EdmModelBuilder(entitiesTypeInfo, nameSpace,
                _mapEntityTypeToEdmEntityType, _mapEdmEntityTypeToEntityType, _mapEdmEntityTypeToEdmEntitySet);

            Container = edmModelBuilder.Container;
            EdmModel = edmModelBuilder.EdmModel;
        }

        /// <summary>
        /// Rebuilds from the same description list with new, empty maps, so the copy shares no EDM
        /// objects with this model.
        /// </summary>
        public Model CreateCopyWithNS(string nameSpace)
        {
            return new Model(nameSpace, _entitiesTypeInfo);
        }

        public static Model FromEntityTypeInfo(string nameSpace, IEntityTypeInfo entityTypeInfo)
        {
            return new Model(nameSpace, new IEntityTypeInfo[] { entityTypeInfo });
        }

        public static Model FromEntitiesTypeInfo(string nameSpace, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            return new Model(nameSpace, entitiesTypeInfo);
        }


        public string SerializeServiceDocument(string serviceUrl)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(_entitiesCollectionBaseDocument);

            // XPath cannot match default-namespace elements without a prefix, so the app namespace
            // is bound to 'x' for the query below.
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(document.NameTable);
            var appNameSpace = "http://www.w3.org/2007/app";
            var atomNameSpace = "http://www.w3.org/2005/Atom";
            xmlNamespaceManager.AddNamespace("x", appNameSpace);

            // The slash is added before the rewrite, so 'a.wfv/1' becomes 'a.wfv/1/' and then
            // 'a.svc/'.
            if (!serviceUrl.EndsWith(@"/"))
            {
                serviceUrl += @"/";
            }

            serviceUrl = DotWFVSlash1ToDotSvc(serviceUrl);

            document.DocumentElement.SetAttribute("xml:base", serviceUrl);

            XmlNode workspaceNode = document.DocumentElement.SelectSingleNode("/x:service/x:workspace",xmlNamespaceManager);

            // One collection per description, in list order: href is the Name and the title text
            // is EncodedName.
            foreach (IEntityTypeInfo kvpair in _entitiesTypeInfo)
            {
                string name = kvpair.Name;

                XmlElement collectionElement = document.CreateElement("collection", appNameSpace);
                collectionElement.SetAttribute("href", name);

                XmlElement titleElement = document.CreateElement("atom:title", atomNameSpace);
                titleElement.SetAttribute("type", "text");
                titleElement.InnerText = kvpair.EncodedName;

                collectionElement.AppendChild(titleElement);

                workspaceNode.AppendChild(collectionElement);
            }

            return document.InnerXml;
        }


        public void SerializeServiceDocument(string serviceUrl, Stream stream)
        {
            // Writes the UTF-8 bytes without a byte order mark and leaves the stream open and
            // unflushed for the caller.
            string s = SerializeServiceDocument(serviceUrl);
            byte[] buffer = Encoding.UTF8.GetBytes(s);
            stream.Write(buffer, 0, buffer.Length);
        }


        public void SerializeSchema(XmlWriter writer)
        {
            IEnumerable<EdmError> errors = null;
            // Throws when the EDMX writer reports failure; on success the writer is flushed but
            // not closed.
            if (!EdmxWriter.TryWriteEdmx(EdmModel, writer, EdmxTarget.OData, out errors))
            {
                throw new Exception("TryWriteEdmx failed.");
            }
            writer.Flush();
        }

        public void SerializeSchema(StreamWriter sw)
        {
            // Each overload wraps its target in an indented UTF-8 XmlWriter and disposes only that
            // writer.
            using (XmlWriter writer = XmlWriter.Create(sw, _xmlWriterSettings))
            {
                SerializeSchema(writer);
            }
        }


        public void SerializeSchema(Stream stream)
        {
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


        public string SerializeSchema()
        {
            StringBuilder sb = new StringBuilder();
            SerializeSchema(sb);
            return sb.ToString();
        }


        public override string ToString()
        {
            // The namespace goes on the first line, then one line per entity description.
            StringBuilder sb = new StringBuilder(NameSpace + Environment.NewLine);
            foreach (var ent in _entitiesTypeInfo)
            {
                sb.Append(ent.ToString() + Environment.NewLine);
            }
            return sb.ToString();
        }
    }
}
