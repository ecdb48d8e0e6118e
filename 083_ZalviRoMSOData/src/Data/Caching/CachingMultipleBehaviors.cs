/*
 * Combines several caching behaviours into one. ShouldCache and GetExpirationDate walk Behaviors
 * in list order, and two flags decide whether a yes or a no wins and whether the latest or the
 * earliest expiration wins. The list itself is left out of XML serialization. Instead,
 * BehaviorsXml packs each behaviour's assembly name, type name and own configuration XML into a
 * doc element with one behavior element per entry, and its setter rebuilds the list through
 * CachingBehavior.FromAssemblyAndTypeName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZalviRo.MS.OData.Data.Caching
{
    public class CachingMultipleBehaviors : ICachingBehavior
    {
        /// <summary>
        /// Skipped by XmlSerializer; the behaviours are saved and restored through BehaviorsXml.
        /// </summary>
        [XmlIgnore]
        public IList<ICachingBehavior> Behaviors { get; private set; }

        public string BehaviorsXml
        {
            get
            {
                // Each behaviour becomes a behavior element under a doc root, with child elements
                // assemblyName, type and config.
                XmlDocument xmlDocument = new XmlDocument();
                XmlNode docNode = xmlDocument.CreateElement("doc");
                xmlDocument.AppendChild(docNode);

                foreach (ICachingBehavior behavior in this.Behaviors)
                {
                    string thisXml = behavior.GetConfiguration();

                    XmlElement thisNode, assemblyNameNode, typeNode, configNode;
                    XmlDocument thisXmlDocument;

                    thisNode = xmlDocument.CreateElement("behavior");
                    docNode.AppendChild(thisNode);

                    assemblyNameNode = xmlDocument.CreateElement("assemblyName");
                    thisNode.AppendChild(assemblyNameNode);
                    // The assembly and type are recorded so the setter can load the same type
                    // again.
                    assemblyNameNode.InnerText = behavior.GetType().Assembly.FullName;

                    typeNode = xmlDocument.CreateElement("type");
                    thisNode.AppendChild(typeNode);
                    typeNode.InnerText = behavior.GetType().FullName;

                    configNode = xmlDocument.CreateElement("config");
                    thisNode.AppendChild(configNode);

                    // Extract child nodes from the newly generated Xml, and append them in the 'config' element
                    thisXmlDocument = new XmlDocument();
                    thisXmlDocument.LoadXml(thisXml);

                    // The declaration is removed because the behaviour's XML is nested inside the
                    // config element, where a declaration is not allowed.
                    foreach (XmlNode node in thisXmlDocument.ChildNodes) // Remove any Xml declaration
                    {
                        if (node.NodeType == XmlNodeType.XmlDeclaration)
                        {
                            thisXmlDocument.RemoveChild(node);
                        }
                    }

                    thisXml = thisXmlDocument.InnerXml;

                    configNode.InnerXml = thisXml;
                }

                string behaviorsXml = xmlDocument.OuterXml;
                return behaviorsXml;
            }
            set
            {
                // Assigning replaces any existing behaviours rather than adding to them.
                this.Behaviors = new List<ICachingBehavior>();

                XmlDocument xmlDocument = new XmlDocument();
                // With a null XmlResolver, no external entities or DTDs are fetched while parsing.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(value);

                XmlNodeList nodeList = xmlDocument.SelectNodes("/doc/behavior");

                foreach(XmlNode node in nodeList)
                {
                    // Each behavior element needs type, assemblyName and config children;
                    // SelectSingleNode returns null when one is missing.
                    string typeName = node.SelectSingleNode("type").InnerText;
                    string assemblyName = node.SelectSingleNode("assemblyName").InnerText;
                    string config = node.SelectSingleNode("config").InnerXml;
                    XmlDocument configXmlDocument = new XmlDocument();
                    configXmlDocument.XmlResolver = null;
                    // Reparsing the config content and taking OuterXml turns it back into a
                    // standalone XML string for deserialization.
                    configXmlDocument.LoadXml(config);
                    config = configXmlDocument.OuterXml;

                    ICachingBehavior cachingBehavior = CachingBehavior.FromAssemblyAndTypeName(assemblyName, typeName, config);
                    this.Behaviors.Add(cachingBehavior);
                }
            }
        }

        public bool ShouldCacheTrueWins { get; set; }

        public bool MaximumExpirationDateWins { get; set; }

        public CachingMultipleBehaviors()
        {
            this.Behaviors = new List<ICachingBehavior>();
        }

        public bool ShouldCache(EntityRequestInfo info)
        {
            // With ShouldCacheTrueWins true the result is true if any behaviour says yes; with it
            // false, the result is true only if all behaviours say yes. An empty list returns the
            // flag's own value, for example false when ShouldCacheTrueWins is false.
            bool shouldCache = this.ShouldCacheTrueWins;

            foreach (ICachingBehavior behavior in this.Behaviors)
            {
                if(behavior.ShouldCache(info))
                {
                    if(this.ShouldCacheTrueWins)
                    {
                        return true;
                    }

                    shouldCache = true;
                }
                else
                {
                    if(!this.ShouldCacheTrueWins)
                    {
                        return false;
                    }

                    shouldCache = false;
                }
            }

            return shouldCache;
        }

        public DateTime GetExpirationDate(EntityRequestInfo info = default(EntityRequestInfo), DateTime? from = default(DateTime?))
        {
            // Example: behaviours expiring at 15:00 and 16:00 give 16:00 when
            // MaximumExpirationDateWins is set, and 15:00 otherwise.
            DateTime? expirationDate = null;

            foreach (ICachingBehavior behavior in this.Behaviors)
            {
                DateTime thisBehaviorExpirationDate = behavior.GetExpirationDate(info, from);
                
                if(!expirationDate.HasValue)
                {
                    expirationDate = thisBehaviorExpirationDate;
                }
                else if(this.MaximumExpirationDateWins)
                {
                    if(thisBehaviorExpirationDate > expirationDate)
                    {
                        expirationDate = thisBehaviorExpirationDate;
                    }
                }
                else
                {
                    if (thisBehaviorExpirationDate < expirationDate)
                    {
                        expirationDate = thisBehaviorExpirationDate;
                    }
                }
            }
            
            // With no behaviours, the result falls back to the same extremes CachingBehavior uses:
            // year 9999 when the maximum wins, year 1 otherwise.
            if(!expirationDate.HasValue)
            {
                if(this.MaximumExpirationDateWins)
                {
                    expirationDate = new DateTime(9999, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                }
                else
                {
                    expirationDate = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                }
            }

            return expirationDate.Value;
        }

        /// <summary>
        /// Hides object.GetType so that GetConfiguration's serializer targets this class.
        /// </summary>
        public Type GetType()
        {
            return typeof(CachingMultipleBehaviors);
        }

        /// <summary>
        /// The output holds both flags and BehaviorsXml, so the nested behaviours travel as one
        /// escaped string element.
        /// </summary>
        public string GetConfiguration()
        {
            Type type = this.GetType();
            XmlSerializer xmlSerializer = new XmlSerializer(type);

            StringWriter stringWriter = new StringWriter();
            xmlSerializer.Serialize(stringWriter, this);

            string config = stringWriter.ToString();
            return config;
        }

        public override string ToString()
        {
            return "Multiple";
        }
    }
}
