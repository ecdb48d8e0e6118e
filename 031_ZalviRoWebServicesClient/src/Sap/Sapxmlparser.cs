/*
 * A SOAP extension for proxy methods that call an SAP R/3 service. It intercepts the raw response
 * XML and rewrites it with SAPR3XmlReworkerFromStreamToStream before the proxy deserializes it,
 * while outgoing requests pass through unchanged. The framework calls ChainStream first, so the
 * extension owns a MemoryStream placed between the serializer and the network stream.
 * ProcessMessage then copies at AfterSerialize (buffer to network) and at BeforeDeserialize
 * (network to buffer through the rework). The companion attribute attaches the extension to a
 * method, and its Param1 reaches Initialize through GetInitializer.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using ZalviRo.dordelix.IO;
using ZalviRo.dordelix.Xml;

namespace ZalviRo.Web.Services.Client.Sap
{
    //for manage correctly SOAP response sent from R3
    //- managing Namespace in the SOAP body
    public class SoapMessagesReworkerForR3Enterprise : SoapExtension
    {
        /// <summary>
        /// oldStream is the network-side stream and newStream the buffer handed to the framework;
        /// both are set by ChainStream and used in every later stage.
        /// </summary>
        Stream oldStream;
        System.IO.MemoryStream newStream;
        string param1;

        /// <summary>
        /// Returning the MemoryStream makes the serializer write to the buffer, and the
        /// deserializer read from it, instead of the wire.
        /// </summary>
        public override System.IO.Stream ChainStream(System.IO.Stream stream)
        {
            oldStream = stream;
            newStream = new System.IO.MemoryStream();
            return newStream;
        }

        public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            // The cast requires the attribute to be SoapMessagesReworkerForR3EnterpriseAttribute;
            // the string returned here is what Initialize receives.
            return ((SoapMessagesReworkerForR3EnterpriseAttribute)attribute).Param1;
        }

        public override object GetInitializer(Type WebServiceType)
        {
            throw new Exception("to check");
        }

        public override void Initialize(object initializer)
        {
            param1 = (string)initializer;
        }

        /// <summary>
        /// Only two stages do any work, and an unknown stage throws.
        /// </summary>
        public override void ProcessMessage(SoapMessage message)
        {
            switch (message.Stage)
            {
                case SoapMessageStage.BeforeSerialize:
                    break;
                case SoapMessageStage.AfterSerialize:
                    manageOutput(message);
                    break;
                case SoapMessageStage.BeforeDeserialize:
                    manageInput(message);
                    break;
                case SoapMessageStage.AfterDeserialize:
                    break;
                default:
                    throw new Exception("invalid stage");
            }
        }

        /// <summary>
        /// At AfterSerialize the request sits in the buffer with its position at the end, so the
        /// buffer is rewound, rewound again after being read to text, and then copied to the wire
        /// unchanged.
        /// </summary>
        void manageOutput(System.Web.Services.Protocols.SoapMessage message)
        {
            newStream.Position = 0;
            string s = Streams.GetStringFromStream(this.newStream);
            newStream.Position = 0;
            copyStream(newStream, oldStream);
        }

        /// <summary>
        /// Copies the whole response into a temporary buffer first, because the network stream can
        /// only be read once; afterwards the buffer is rewound so deserialization starts at the
        /// first byte.
        /// </summary>
        void manageInput(SoapMessage message)
        {
            using (Stream tmpStream = new System.IO.MemoryStream())
            {
                copyStream(oldStream, tmpStream);
                if (!fastReworkReturnedXML(tmpStream))
                {
                    tmpStream.Position = 0;
                    copyStream(tmpStream, newStream);
                }
            }
            newStream.Position = 0;
        }

        /// <summary>
        /// Clears the buffer and streams tmpStream through the rework into it. If the rework
        /// throws, the buffer is cleared again and the original bytes are copied in, so the proxy
        /// still receives the untouched response. Returns true on both paths.
        /// </summary>
        bool fastReworkReturnedXML(Stream tmpStream)
        {
            try
            {
                newStream.SetLength(0);
                newStream.Position = 0;
                tmpStream.Position = 0;
                SAPR3XmlReworkerFromStreamToStream sapR3XmlReworker = new SAPR3XmlReworkerFromStreamToStream(tmpStream, newStream);
                sapR3XmlReworker.Go();
                newStream.Position = 0;
            }
            catch (Exception)
            {
                newStream.SetLength(0);
                newStream.Position = 0;
                tmpStream.Position = 0;
                copyStream(tmpStream, newStream);
                tmpStream.Dispose();
                newStream.Position = 0;
            }
            return true;
        }

        // Trying to minimize treatment. Unhappily, I have not found time to find another solution (for instance, streaming)
        //these:
        //      <SOAP-ENV:Body>
        //          <ZALVIRO_GLO_GET_LIST_GENERIC>
        //will be replaced by:
        //     <SOAP-ENV:Body>
        //          <rfc:ZALVIRO_GLO_GET_LIST_GENERIC>
        //because some xml servers (R3 SAP with connexion + ...) do not really manage well XML namespaces, and this tric add the missing namespace
        bool reworkReturnedXML(Stream tmpStream)
        {
            try
            {
                tmpStream.Position = 0;
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.Load(tmpStream);
                tmpStream.SetLength(0);

                XmlDocumentTools.NamespaceInfo info = XmlDocumentTools.CreateXmlNamespaceManager(d);
                string xpath = "//SOAP-ENV:Body";
                XmlNode bodyNode = d.SelectSingleNode(xpath, info);
                if (bodyNode != null)
                {
                    // Only the first child of Body is examined, and only when it has no prefix.
                    XmlNode typedegoutNode = bodyNode.FirstChild;
                    if (typedegoutNode != null)
                    {
                        if (typedegoutNode.Prefix == String.Empty)
                        {
                            XmlAttribute attribute = typedegoutNode.Attributes["xmlns"];
                            // we have no attribute in case we already have treated the response (for quick fix ?)
                            if (attribute != null)
                            {
                                // The replacement keeps the element's name and namespace URI but
                                // carries the rfc prefix; its children are rebuilt one by one
                                // below.
                                XmlNode n = d.CreateElement("rfc:" + typedegoutNode.Name, typedegoutNode.NamespaceURI);

                                foreach (XmlNode childNode in typedegoutNode.ChildNodes)
                                {
                                    // Each child goes through a write/reload round trip: its xmlns
                                    // value is blanked, then after reloading all attributes of its
                                    // root are removed, and the result is imported into the main
                                    // document, since a node from another XmlDocument cannot be
                                    // appended directly.
                                    XmlDocument tmpd = new XmlDocument();

                                    System.IO.MemoryStream memStream = new System.IO.MemoryStream();
                                    System.Xml.XmlWriter xw = new XmlTextWriter(memStream, null);
                                    childNode.WriteTo(xw);
                                    xw.Flush();
                                    memStream.Position = 0;
                                    tmpd.Load(memStream);
                                    memStream.SetLength(0);

                                    tmpd.DocumentElement.Attributes["xmlns"].Value = null;
                                    System.Xml.XmlWriter xw1 = new XmlTextWriter(memStream, null);
                                    tmpd.WriteTo(xw1);
                                    xw1.Flush();
                                    memStream.Position = 0;
                                    tmpd.RemoveAll();
                                    tmpd.InnerXml = "<doc/>";
                                    tmpd = new XmlDocument();
                                    tmpd.Load(memStream);
                                    memStream.SetLength(0);
                                    memStream.Dispose();

                                    tmpd.DocumentElement.RemoveAllAttributes();
                                    XmlNode n1 = d.ImportNode(tmpd.DocumentElement, true);
                                    tmpd.RemoveAll();
                                    tmpd.InnerXml = "<doc/>";

                                    n.AppendChild(n1);
                                }
                                // The old element is removed and the rebuilt one appended, so it
                                // ends up as the last child of Body.
                                bodyNode.RemoveChild(typedegoutNode);
                                bodyNode.AppendChild(n);
                            }
                            else
                            {
                                //if we have no attribute we just change the prefix (before, it was NOTHING!)
                                typedegoutNode.Prefix = "rfc";
                            }
                        }
                    }
                }
                // The rewritten document is saved into the cleared buffer, and the buffer is
                // rewound for deserialization.
                tmpStream.Dispose();
                newStream.SetLength(0);
                newStream.Position = 0;
                d.Save(newStream);
                d.RemoveAll();
                d.InnerXml = "<doc/>";
                newStream.Position = 0;
            }
            catch (Exception)
            {
                tmpStream.Position = 0;
                copyStream(tmpStream, newStream);
                tmpStream.Dispose();
                newStream.Position = 0;
            }
            return true;
        }

        /// <summary>
        /// Copies in 8 KB chunks from each stream's current position until Read returns 0; neither
        /// stream is rewound here, so callers set Position first.
        /// </summary>
        void copyStream(Stream from, Stream to)
        {
            int bufferSize = 8 * 1024;
            byte[] buffer = new byte[bufferSize];
            while (true)
            {
                int n = from.Read(buffer, 0, bufferSize);
                if (n == 0)
                    break;
                to.Write(buffer, 0, n);
            }
        }
    }

    //it's an attribut for the custom SOAP reworker: SoapMessagesReworkerForR3Enterprise
    //with this attribut in the constructor, we'll manage:
    //-a priority for calling the SoapMessageReworker
    //-an initializer class
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class SoapMessagesReworkerForR3EnterpriseAttribute : SoapExtensionAttribute
    {
        /// <summary>
        /// priority defaults to 0, and the constructor overwrites the default param1.
        /// </summary>
        int priority = 0;
        string param1 = "something";

        public SoapMessagesReworkerForR3EnterpriseAttribute(string param1)
        {
            this.param1 = param1;
        }

        /// <summary>
        /// Tells the SOAP framework which extension class to create for a method marked with this
        /// attribute.
        /// </summary>
        public override Type ExtensionType
        {
            get
            {
                return typeof(SoapMessagesReworkerForR3Enterprise);
            }
        }

        public override int Priority
        {
            get { return priority; }
            set { priority = value; }
        }
        public string Param1
        {
            get { return param1; }
            set { param1 = value; }
        }
    }

}
