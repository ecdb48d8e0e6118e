/*
 * Serializes objects to XML text and helps run XPath queries on documents that declare their
 * namespaces in markup. CreateXmlNamespaceManager walks the document with
 * NamespaceInfo.GetNamespaces. It collects prefixed xmlns declarations into Aliases and default
 * xmlns values into WithoutAlias, then registers each alias with the manager. A default namespace
 * has no prefix that XPath can use. SelectSingleNodeFromAnyNameSpaceWithoutAlias therefore binds
 * each collected default namespace in turn to a caller-chosen prefix, runs the query, and removes
 * the binding again.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZalviRo.dordelix.Xml
{
    public static class Helpers
    {

        public static string ObjectToXml(object obj, Type objType)
        {
            MemoryStream stream = new MemoryStream();
            using (var writer = new StreamWriter(stream))
            {
                XmlSerializer xmlise = new XmlSerializer(objType);
                xmlise.Serialize(writer, obj);
                // The stream is rewound so that the text is read from the start of what the
                // serializer wrote.
                stream.Position = 0;
                return (ZalviRo.dordelix.IO.Streams.GetStringFromStream(stream));
            }
        }


    }

    public class XmlDocumentTools
    {
        /// <summary>
        /// Remember to initialize XmlDocument with explicit namespaces, eg:
        ///   XmlDocument doc2 = new XmlDocument();
        ///   doc2.PreserveWhitespace = true;
        ///   string xmlstring = ZalviRo.dordelix.IO.Streams.GetStringFromStream(data);
        ///   doc2.LoadXml(xmlstring.Replace("<application xmlns=","<app:application xmlns:app=").Replace("</application>","</app:application>"));
        /// </summary>
        public class NamespaceInfo : XmlNamespaceManager
        {
            public System.Collections.Generic.List<string> WithoutAlias = new System.Collections.Generic.List<string>();
            public System.Collections.Generic.Dictionary<string, string> Aliases = new System.Collections.Generic.Dictionary<string, string>();
            public NamespaceInfo(XmlNameTable nameTable) : base(nameTable) { }

            /// <summary>
            /// Only the attributes of child elements are read, not those of the node passed in.
            /// When called with a whole document, the root element counts as a child and is
            /// included.
            /// </summary>
            public void GetNamespaces(XmlNode node)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.NodeType == XmlNodeType.Element)
                    {
                        foreach (XmlAttribute attr in ((XmlElement)childNode).Attributes)
                        {
                            string localName = attr.Name;
                            bool isNamespaceAttribute = false;
                            bool hasAlias = false;

                            // An exact "xmlns" is a default declaration. A name starting with
                            // "xmlns:" is prefixed; for example, "xmlns:app" yields alias "app".
                            // Other names are ignored.
                            if (localName.Length >= 5 /* "xmlns".Length */)
                            {
                                if (localName == "xmlns")
                                {
                                    isNamespaceAttribute = true;
                                }
                                else if (localName.Length >= 6 && localName.Substring(0, 6) == "xmlns:")
                                {
                                    isNamespaceAttribute = true;
                                    hasAlias = true;
                                }
                            }

                            if (isNamespaceAttribute)
                            {
                                if (hasAlias)
                                {
                                    string alias = localName.Substring(6);
                                    // The first declaration of a prefix wins, and later
                                    // declarations of the same prefix with another URI are
                                    // dropped. An empty prefix is skipped.
                                    if ("" != alias && !Aliases.ContainsKey(alias))
                                        Aliases.Add(alias, attr.Value);
                                }
                                else
                                {
                                    // Every default declaration is appended, so the same URI can
                                    // appear more than once.
                                    WithoutAlias.Add(attr.Value);
                                }


                            }
                        }   // for each attribute
                    }   // if element node

                    // do recursive calls to iterate yet deeper.
                    GetNamespaces(childNode);   // since this function does nothing on non-Element nodes, might as well call it on all nodes, even leaf nodes.
                }
            }   // function
        }   // class

        public static NamespaceInfo CreateXmlNamespaceManager(XmlDocument doc)
        {
            NamespaceInfo ni = new NamespaceInfo(doc.NameTable);
            ni.GetNamespaces(doc);

            // Only prefixed namespaces are registered. Default ones are left for the temporary
            // binding done in SelectSingleNodeFromAnyNameSpaceWithoutAlias.
            foreach (var pair in ni.Aliases)
                ni.AddNamespace(pair.Key, pair.Value);

            return ni;
        }
        /// <summary>
        /// xPath must qualify names with tempAliasToUse. The method returns the first match found
        /// while trying the default namespaces in discovery order, or null if none matches or none
        /// were found.
        /// </summary>
        public static XmlNode SelectSingleNodeFromAnyNameSpaceWithoutAlias(XmlNode doc, string xPath, NamespaceInfo quavevio, string tempAliasToUse)
        {
            XmlNode retVal = null;
            foreach (var ns in quavevio.WithoutAlias)
            {
                quavevio.AddNamespace(tempAliasToUse, ns);
                retVal = doc.SelectSingleNode(xPath, quavevio);
                // The binding is removed before any return, so the manager leaves the loop with
                // its prior mappings.
                quavevio.RemoveNamespace(tempAliasToUse, ns);
                if (retVal != null)
                    return retVal;
            }
            return retVal;
        }
    }
}
