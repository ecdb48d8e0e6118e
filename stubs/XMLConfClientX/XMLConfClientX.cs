// Stand-in for the XMLConfClientX COM client (absent) and the configuration servers ("concentrators")
// it talks to. The servers are read from a data file named by the setting XMLConfClientX.DataFile
// (appSettings; DataFile overrides it): each concentrator's address, shared secret and subscribers
// (agents) with their place in the hierarchy, configuration, XSL hierarchy, state, state changes
// (control) and commands. Changes (PutXMLConfID, ControlID) are kept for the process.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace XMLConfClientX
{
    public class XMLConfClientX
    {
        public const int Connected = 0;
        public const int NoServer = 1;
        public const int SecretRefused = 2;
        public const int NoDataFile = 3;

        private static string dataFile;
        private static XDocument data;
        private static readonly object sync = new object();
        private XElement server;

        /// <summary>The data file; by default the appSettings value XMLConfClientX.DataFile.</summary>
        public static string DataFile
        {
            get { return dataFile ?? ConfigurationManager.AppSettings["XMLConfClientX.DataFile"]; }
            set { lock (sync) { dataFile = value; data = null; } }
        }

        private static XDocument Data
        {
            get
            {
                lock (sync)
                {
                    if (data == null && DataFile != null && System.IO.File.Exists(DataFile))
                    {
                        data = XDocument.Load(DataFile);
                    }
                    return data;
                }
            }
        }

        public string LastError { get; private set; } = "";

        /// <summary>Opens the session with the concentrator at IP:Port; 0 when it accepts the shared secret.</summary>
        public int Connect(string IP, int Port, string SharedSecret)
        {
            server = null;
            if (Data == null)
            {
                LastError = "no data file (setting XMLConfClientX.DataFile)";
                return NoDataFile;
            }
            XElement found = Data.Root.Elements("concentrator").FirstOrDefault(c => (string)c.Attribute("ip") == IP && (int)c.Attribute("port") == Port);
            if (found == null)
            {
                LastError = "no configuration server at " + IP + ":" + Port;
                return NoServer;
            }
            if ((string)found.Attribute("secret") != SharedSecret)
            {
                LastError = "the server refused the shared secret";
                return SecretRefused;
            }
            server = found;
            LastError = "";
            return Connected;
        }

        private XElement Subscriber(string id)
        {
            if (server == null) throw new InvalidOperationException("not connected");
            XElement s = server.Elements("subscriber").FirstOrDefault(e => (string)e.Attribute("id") == id);
            if (s == null) throw new ArgumentException("unknown subscriber " + id);
            return s;
        }

        private static string Inner(XElement e)
        {
            if (e == null) return "";
            XElement child = e.Elements().FirstOrDefault();
            return child != null ? child.ToString(SaveOptions.DisableFormatting) : e.Value;
        }

        /// <summary>The subscribers and their place in the tree: xmlconfsrv/subscribers/subscriber (id, path).</summary>
        public string GetXMLHierarchy()
        {
            if (server == null) throw new InvalidOperationException("not connected");
            lock (sync)
            {
                return new XElement("xmlconfsrv", new XElement("subscribers",
                    server.Elements("subscriber").Select(s => new XElement("subscriber",
                        new XElement("id", (string)s.Attribute("id")), new XElement(s.Element("path")))))).ToString(SaveOptions.DisableFormatting);
            }
        }

        public string GetXMLConfID(string id)
        {
            lock (sync) return Inner(Subscriber(id).Element("conf"));
        }

        public string GetXSLHierarchyID(string id)
        {
            lock (sync) return Inner(Subscriber(id).Element("xsl"));
        }

        public void PutXMLConfID(string id, string xml)
        {
            lock (sync)
            {
                XElement s = Subscriber(id);
                s.SetElementValue("conf", null);
                s.Add(new XElement("conf", XElement.Parse(xml)));
            }
        }

        /// <summary>The subscriber's state text.</summary>
        public string this[string id]
        {
            get { lock (sync) return (string)Subscriber(id).Attribute("state") ?? ""; }
        }

        /// <summary>Runs a command on a subscriber: the reply the data file gives for the command's root element name.</summary>
        public string ExecuteID(string id, string command)
        {
            string name = XElement.Parse(command).Name.LocalName;
            lock (sync)
            {
                XElement reply = Subscriber(id).Elements("command").FirstOrDefault(c => (string)c.Attribute("name") == name);
                if (reply == null)
                {
                    return new XElement("error", "unknown command " + name).ToString();
                }
                return Inner(reply);
            }
        }

        /// <summary>Changes a subscriber's state by a control code of the data file; 0 when done, -1 for an unknown code.</summary>
        public int ControlID(string id, int action)
        {
            lock (sync)
            {
                XElement s = Subscriber(id);
                XElement control = s.Elements("control").FirstOrDefault(c => (int)c.Attribute("action") == action);
                if (control == null) return -1;
                s.SetAttributeValue("state", (string)control.Attribute("state"));
                return 0;
            }
        }
    }
}
