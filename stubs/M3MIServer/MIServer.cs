// Stand-in for the ERP's MI server (the "M3 MI" transaction API host), which can't be had here. It
// listens on 127.0.0.1 and speaks the line protocol of the MvxSock stand-in (stubs/MvxSock/MvxSock.c).
// Programs, transactions, their fields and the rows live in an XML data file (see mi-data.xml):
//   <mi><program name description><transaction name description single action>
//        <input|output><field name type length description mandatory/></input|output>
//      </transaction><rows><row FIELD="value" .../></rows></program></mi>
// A read transaction returns the program's rows whose values equal every non-blank input field it
// was given (single: the first, or error 8 when none); action="add" appends its input fields as a
// row and saves the file. The transactions of MRS001MI (LstPrograms, LstTransactions, LstFields) list
// the file's own metadata; the file declares their fields like any other program's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace M3MIServer
{
    public class MIServer : IDisposable
    {
        public const string MetadataProgram = "MRS001MI";

        private readonly string _dataFile;
        private readonly XDocument _data;
        private readonly object _lock = new object();
        private readonly TcpListener _listener;
        private Thread _acceptThread;

        public MIServer(string dataFile, int port)
        {
            _dataFile = dataFile;
            _data = XDocument.Load(dataFile);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The port listened on; the one given, or the one picked when 0 was given.</summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "MIServer" };
            _acceptThread.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private class Session
        {
            public string Program;
            public int LstMaxRec;
        }

        private class MIError : Exception
        {
            public uint Rc; public string MessageId; public string BadField;
            public MIError(uint rc, string text, string messageId = "", string badField = "") : base(text)
            { Rc = rc; MessageId = messageId; BadField = badField; }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, new UTF8Encoding(false)))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" })
            {
                var session = new Session();
                string line;
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        var parts = line.Split('\t').Select(Unescape).ToArray();
                        try
                        {
                            switch (parts[0])
                            {
                                case "CONNECT":
                                    Connect(session, parts[3]);
                                    writer.WriteLine("OK");
                                    break;
                                case "ACCESS":
                                    var input = new Dictionary<string, string>();
                                    foreach (var pair in parts.Skip(2))
                                    {
                                        int eq = pair.IndexOf('=');
                                        if (eq > 0) input[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                                    }
                                    var rows = Access(session, parts[1], input);
                                    writer.WriteLine("OK\t" + rows.Count);
                                    foreach (var row in rows)
                                        writer.WriteLine(string.Join("\t", row.Select(kv => Escape(kv.Key + "=" + kv.Value))));
                                    break;
                                case "TRANS":
                                    writer.WriteLine("OK\t" + Escape(Trans(session, parts[1])));
                                    break;
                                case "CLOSE":
                                    writer.WriteLine("OK");
                                    writer.Flush();
                                    return;
                                default:
                                    throw new MIError(6, "Illegal type of transaction: " + parts[0]);
                            }
                        }
                        catch (MIError e)
                        {
                            writer.WriteLine("ERR\t" + e.Rc + "\t" + Escape(e.MessageId) + "\t" + Escape(e.BadField) + "\t" + Escape(e.Message));
                        }
                        writer.Flush();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private IEnumerable<XElement> Programs => _data.Root.Elements("program");

        private XElement FindProgram(string name) =>
            Programs.FirstOrDefault(p => string.Equals((string)p.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));

        private void Connect(Session session, string mi)
        {
            lock (_lock)
            {
                if (FindProgram(mi) == null)
                    throw new MIError(7, "Program " + mi + " does not exist");
            }
            session.Program = mi;
        }

        private string Trans(Session session, string command)
        {
            string name = (command.Length > 15 ? command.Substring(0, 15) : command).Trim();
            string rest = command.Length > 15 ? command.Substring(15).Trim() : "";
            if (name == "SetLstMaxRec" && int.TryParse(rest, NumberStyles.Integer, CultureInfo.InvariantCulture, out int max))
            {
                session.LstMaxRec = max;
                return "OK";
            }
            throw new MIError(8, "Transaction " + name + " does not exist");
        }

        private static string Value(IDictionary<string, string> input, string name) =>
            input.TryGetValue(name, out var v) ? v : "";

        private List<List<KeyValuePair<string, string>>> Access(Session session, string trn, IDictionary<string, string> input)
        {
            lock (_lock)
            {
                List<List<KeyValuePair<string, string>>> rows;
                if (string.Equals(session.Program, MetadataProgram, StringComparison.OrdinalIgnoreCase))
                    rows = Metadata(trn, input);
                else
                    rows = Run(FindProgram(session.Program), trn, input);
                return session.LstMaxRec > 0 ? rows.Take(session.LstMaxRec).ToList() : rows;
            }
        }

        private static List<KeyValuePair<string, string>> Row(params string[] nameValues)
        {
            var row = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                row.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1] ?? ""));
            return row;
        }

        private List<List<KeyValuePair<string, string>>> Metadata(string trn, IDictionary<string, string> input)
        {
            var rows = new List<List<KeyValuePair<string, string>>>();
            switch (trn)
            {
                case "LstPrograms":
                    foreach (var p in Programs)
                        rows.Add(Row("MINM", (string)p.Attribute("name"), "OBNM", (string)p.Attribute("object") ?? "", "MIDS", (string)p.Attribute("description"), "VERS", "1", "CHID", ""));
                    break;
                case "LstTransactions":
                    var program = FindProgram(Value(input, "MINM"));
                    if (program == null)
                        throw new MIError(8, "Program " + Value(input, "MINM") + " does not exist", "", "MINM");
                    foreach (var t in program.Elements("transaction"))
                        rows.Add(Row("MINM", (string)program.Attribute("name"), "TRNM", (string)t.Attribute("name"),
                            "SIMU", (string)t.Attribute("single") == "1" ? "S" : "M", "TRDS", (string)t.Attribute("description"),
                            "PRFI", "", "PRFO", "", "VERS", "1", "CHID", ""));
                    break;
                case "LstFields":
                    var transaction = FindTransaction(FindProgram(Value(input, "MINM")), Value(input, "TRNM"));
                    var fields = transaction.Elements(Value(input, "TRTP") == "I" ? "input" : "output").Elements("field").ToList();
                    if (fields.Count == 0)
                        throw new MIError(8, "No fields found", "CR43303");
                    foreach (var f in fields)
                        rows.Add(Row("FLNM", (string)f.Attribute("name"), "TYPE", (string)f.Attribute("type") ?? "A",
                            "LENG", (string)f.Attribute("length") ?? "0", "FLDS", (string)f.Attribute("description"),
                            "MAND", (string)f.Attribute("mandatory") ?? "0"));
                    break;
                default:
                    throw new MIError(8, "Transaction " + trn + " does not exist");
            }
            return rows;
        }

        private static XElement FindTransaction(XElement program, string trn)
        {
            var transaction = program?.Elements("transaction").FirstOrDefault(t => (string)t.Attribute("name") == trn);
            if (transaction == null)
                throw new MIError(8, "Transaction " + trn + " does not exist");
            return transaction;
        }

        private List<List<KeyValuePair<string, string>>> Run(XElement program, string trn, IDictionary<string, string> input)
        {
            var transaction = FindTransaction(program, trn);
            var inputs = transaction.Elements("input").Elements("field").Select(f => (string)f.Attribute("name")).ToList();
            foreach (var f in transaction.Elements("input").Elements("field").Where(f => (string)f.Attribute("mandatory") == "1"))
            {
                string name = (string)f.Attribute("name");
                if (string.IsNullOrWhiteSpace(Value(input, name)))
                    throw new MIError(8, "Field " + name + " must be entered", "WFL0101", name);
            }
            var rowsElement = program.Element("rows");
            if ((string)transaction.Attribute("action") == "add")
            {
                if (rowsElement == null)
                    program.Add(rowsElement = new XElement("rows"));
                rowsElement.Add(new XElement("row", inputs.Where(input.ContainsKey).Select(n => new XAttribute(n, input[n]))));
                _data.Save(_dataFile);
                return new List<List<KeyValuePair<string, string>>>();
            }
            var matching = (rowsElement?.Elements("row") ?? Enumerable.Empty<XElement>()).Where(r => inputs.All(n =>
                string.IsNullOrWhiteSpace(Value(input, n)) || r.Attribute(n) == null || r.Attribute(n).Value.Trim() == input[n].Trim()));
            var outputs = transaction.Elements("output").Elements("field").Select(f => (string)f.Attribute("name")).ToList();
            var rows = matching.Select(r => Row(outputs.SelectMany(n => new[] { n, (string)r.Attribute(n) }).ToArray())).ToList();
            if ((string)transaction.Attribute("single") == "1")
            {
                if (rows.Count == 0)
                    throw new MIError(8, "Record does not exist");
                rows = rows.Take(1).ToList();
            }
            return rows;
        }

        private static string Escape(string s) =>
            (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
