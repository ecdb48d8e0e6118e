// Stand-in for the commercial SAP connector ERPConnect (not served by any registry): the RFC
// server side. An RFCServer registers its program id at the gateway of the stand-in SAP system
// (stubs/SapSystem, port 33NN for "sapgwNN") and answers the function calls and IDocs that the
// system sends to that program id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using ERPConnect.Idocs;

namespace ERPConnect
{
    public class RFCServerFunction : RFCFunction
    {
        public RFCServerFunction(string name) : base(name) { }
        public string FunctionName => Name;
    }

    public class RFCServerFunctionCollection : IEnumerable
    {
        private readonly List<RFCServerFunction> list = new List<RFCServerFunction>();
        public int Count => list.Count;
        public RFCServerFunction this[string name] => list.FirstOrDefault(f => f.Name == name);
        public RFCServerFunction Add(string name)
        {
            var f = new RFCServerFunction(name);
            list.Add(f);
            return f;
        }
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class RFCServer
    {
        public delegate void OnIncomingCall(RFCServer Sender, RFCServerFunction CalledFunction);
        public delegate void OnInternalException(RFCServer Sender, Exception e);
        public delegate void OnTRFCCheckTID(RFCServer Sender, string TID, ref bool OK);
        public delegate void OnReconnected(RFCServer Sender);
        public delegate void OnIncomingIdoc(RFCServer Sender, Idoc idoc);

        public event OnIncomingCall IncomingCall;
        public event OnInternalException InternalException;
        public event OnTRFCCheckTID TRFCCheckTID;
        public event OnReconnected Reconnected;
        public event OnIncomingIdoc IncomingIdoc;

        private readonly string gatewayHost;
        private readonly string gatewayService;
        private readonly string programID;
        private SapLink link;
        private volatile bool stopping;

        public RFCServer(string gatewayHost, string gatewayService, string programID)
        {
            this.gatewayHost = gatewayHost;
            this.gatewayService = gatewayService;
            this.programID = programID;
        }

        public string LogDir { get; set; }
        public bool CanReceiveIdocs { get; set; }
        public bool IsRunning { get; private set; }
        public RFCServerFunctionCollection RegisteredFunctions { get; } = new RFCServerFunctionCollection();

        public void Start()
        {
            if (IsRunning)
                throw new ERPException("Server already running");
            stopping = false;
            link = SapLink.Connect(gatewayHost, SapLink.PortOf(gatewayService));
            link.Call(new XElement("register", new XAttribute("program", programID ?? string.Empty),
                new XAttribute("idocs", CanReceiveIdocs)));
            IsRunning = true;
            var t = new Thread(listen) { IsBackground = true, Name = "RFCServer " + programID };
            t.Start(link);
        }

        public void Stop()
        {
            if (!IsRunning)
                throw new ERPException("Server not running");
            stopping = true;
            IsRunning = false;
            link.Dispose();
        }

        private void listen(object state)
        {
            var l = (SapLink)state;
            while (true)
            {
                XElement message = l.Receive();
                if (message == null)
                {
                    if (!stopping)
                    {
                        IsRunning = false;
                        InternalException?.Invoke(this, new ERPException("Connection to gateway lost"));
                    }
                    return;
                }
                try
                {
                    l.Send(answer(message));
                }
                catch (Exception ex)
                {
                    l.Send(new XElement("error", ex.Message));
                }
            }
        }

        private XElement answer(XElement message)
        {
            if (message.Name == "call")
            {
                XElement fx = message.Element("f");
                RFCServerFunction registered = RegisteredFunctions[(string)fx.Attribute("n")];
                if (registered == null)
                    throw new ERPException("Function " + (string)fx.Attribute("n") + " not registered");
                var called = new RFCServerFunction(registered.Name);
                SapXml.Function(called, SapXml.Function(registered, false));
                // The caller's values go into the registered interface, by name.
                var sent = new RFCFunction(registered.Name);
                SapXml.Function(sent, fx);
                foreach (RFCParameter p in sent.Imports)
                    foreach (RFCParameter q in called.Imports)
                        if (q.Name == p.Name)
                            q.ParamValue = p.Type == q.Type ? p.ParamValue : SapXml.FromText(q.Type, SapXml.ToText(p.ParamValue));
                IncomingCall?.Invoke(this, called);
                return new XElement("result", SapXml.Function(called, true));
            }
            if (message.Name == "idoc")
            {
                if (!CanReceiveIdocs)
                    throw new ERPException("Server " + programID + " does not receive IDocs");
                bool ok = true;
                TRFCCheckTID?.Invoke(this, (string)message.Attribute("tid"), ref ok);
                if (ok)
                    IncomingIdoc?.Invoke(this, new Idoc(message));
                return new XElement("ok");
            }
            throw new ERPException("Unknown request " + message.Name);
        }
    }
}

namespace ERPConnect.Idocs
{
    /// <summary>One IDoc received from the system: control data and segments, as in its data file.</summary>
    public class Idoc
    {
        private readonly XElement data;

        public Idoc(XElement data)
        {
            this.data = data;
        }

        public string IDOCTYP => (string)data.Attribute("type");
        public string MESTYP => (string)data.Attribute("message");

        /// <summary>Writes the IDoc as IDoc-XML: type element, IDOC, control record EDI_DC40, then the segments.</summary>
        public void SaveXMLData(TextWriter writer)
        {
            var idoc = new XElement("IDOC", new XAttribute("BEGIN", "1"),
                new XElement("EDI_DC40", new XAttribute("SEGMENT", "1"),
                    new XElement("DOCNUM", (string)data.Attribute("tid") ?? string.Empty),
                    new XElement("IDOCTYP", IDOCTYP ?? string.Empty),
                    new XElement("MESTYP", MESTYP ?? string.Empty)),
                data.Elements("segment").Select(segment));
            using (XmlWriter w = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XElement(IDOCTYP ?? "IDOC", idoc).WriteTo(w);
        }

        static XElement segment(XElement s)
        {
            return new XElement((string)s.Attribute("name"), new XAttribute("SEGMENT", "1"),
                s.Elements("field").Select(f => new XElement((string)f.Attribute("name"), f.Value)),
                s.Elements("segment").Select(segment));
        }
    }
}
