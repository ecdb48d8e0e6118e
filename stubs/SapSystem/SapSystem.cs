// Stand-in for an SAP system (application server and gateway), which can't be had here. It
// listens on 127.0.0.1, port 33NN (NN = system number, as the gateway "sapgwNN"), and serves from
// the XML data file a setting names: table reads (RFC_READ_TABLE), the function modules the file
// defines, ABAP queries, BW cubes (flat MDX) and, to RFC servers that register a program id, the
// function calls and IDocs the file lists for that program. See stubs/SapSystem/sample.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using ERPConnect;

namespace SapStandIn
{
    public partial class SapSystem : IDisposable
    {
        private readonly XElement data;
        private TcpListener listener;

        public SapSystem(string dataFile)
        {
            data = XElement.Load(dataFile);
        }

        public int SystemNumber => (int?)data.Attribute("sysnr") ?? 0;
        public int Port => 3300 + SystemNumber;
        /// <summary>What registered programs answered to each outbound call or IDoc ("ok" or the error).</summary>
        public List<string> Delivered { get; } = new List<string>();
        public event Action<string> Log;

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(accept) { IsBackground = true, Name = "SapSystem" }.Start();
        }

        public void Dispose()
        {
            listener?.Stop();
        }

        private void accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => serve(new SapLink(c))) { IsBackground = true }.Start();
            }
        }

        private void serve(SapLink link)
        {
            using (link)
            {
                string language = "E";
                XElement m;
                while ((m = link.Receive()) != null)
                {
                    XElement answer;
                    try
                    {
                        switch (m.Name.LocalName)
                        {
                            case "logon": answer = logon(m); language = ((string)m.Attribute("language") ?? "E").Trim(); break;
                            case "interface": answer = new XElement("interface", SapXml.Function(function((string)m.Attribute("n")), false)); break;
                            case "call": answer = new XElement("result", SapXml.Function(call(m.Element("f"), language), true)); break;
                            case "cube": answer = cube((string)m.Attribute("n")); break;
                            case "members": answer = members(m); break;
                            case "query": answer = query(m); break;
                            case "runquery": answer = runQuery(m); break;
                            case "mdx": answer = mdx(m.Value); break;
                            case "register":
                                link.Send(new XElement("ok"));
                                push(link, (string)m.Attribute("program"));
                                continue;
                            default: throw new ERPException("Unknown request " + m.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        answer = new XElement("error", ex.Message);
                    }
                    link.Send(answer);
                }
            }
        }

        private XElement logon(XElement m)
        {
            var users = data.Elements("user").ToList();
            if (users.Count > 0 && !users.Any(u => (string)u.Attribute("name") == ((string)m.Attribute("user") ?? "").ToUpperInvariant()
                    && (string)u.Attribute("password") == (string)m.Attribute("password")
                    && ((string)u.Attribute("client") == null || (string)u.Attribute("client") == (string)m.Attribute("client"))))
                throw new ERPException("Name or password is incorrect (repeat logon)");
            return new XElement("ok", new XAttribute("unicode", (bool?)data.Attribute("unicode") ?? true));
        }

        #region function modules

        static RFCParameter scalar(string name, RFCTYPE type, int length)
        {
            return new RFCParameter(name, type, length, 0);
        }

        static RFCTable table(string name, params (string name, int length)[] columns)
        {
            var cols = new RFCTableColumnCollection();
            foreach (var c in columns)
                cols.Add(c.name, c.length, 0, RFCTYPE.TYPE_CHAR);
            return new RFCTable(name, cols);
        }

        /// <summary>The interface of a function module: RFC_READ_TABLE, or one the data file defines.</summary>
        private RFCFunction function(string name)
        {
            var f = new RFCFunction(name);
            if (dictionaryInterface(f))
                return f;
            if (name == "RFC_READ_TABLE")
            {
                f.Imports.Add(scalar("QUERY_TABLE", RFCTYPE.TYPE_CHAR, 30));
                f.Imports.Add(scalar("DELIMITER", RFCTYPE.TYPE_CHAR, 1));
                f.Imports.Add(scalar("NO_DATA", RFCTYPE.TYPE_CHAR, 1));
                f.Imports.Add(scalar("ROWSKIPS", RFCTYPE.TYPE_INT, 4));
                f.Imports.Add(scalar("ROWCOUNT", RFCTYPE.TYPE_INT, 4));
                f.Tables.Add(table("OPTIONS", ("TEXT", 72)));
                f.Tables.Add(table("FIELDS", ("FIELDNAME", 30), ("OFFSET", 6), ("LENGTH", 6), ("TYPE", 1), ("DECIMALS", 6), ("FIELDTEXT", 60)));
                f.Tables.Add(table("DATA", ("WA", 512)));
                return f;
            }
            XElement d = data.Elements("function").FirstOrDefault(e => (string)e.Attribute("name") == name)
                ?? throw new ERPException("Function module " + name + " not found (FU_NOT_FOUND)");
            foreach (XElement p in d.Elements("import"))
                f.Imports.Add(new RFCParameter((string)p.Attribute("n"), SapXml.TypeOf((string)p.Attribute("t")), (int?)p.Attribute("l") ?? 0, 0) { Optional = true });
            foreach (XElement p in d.Elements("export"))
                f.Exports.Add(new RFCParameter((string)p.Attribute("n"), SapXml.TypeOf((string)p.Attribute("t")), (int?)p.Attribute("l") ?? 0, 0));
            foreach (XElement p in d.Elements("table"))
            {
                XElement src = dataTable((string)p.Attribute("source"));
                var cols = new RFCTableColumnCollection();
                foreach (XElement c in src.Elements("field"))
                    cols.Add(new RFCTableColumn((string)c.Attribute("n"), SapXml.TypeOf((string)c.Attribute("type")), (int?)c.Attribute("l") ?? 0, (int?)c.Attribute("d") ?? 0, (string)c.Attribute("x")));
                f.Tables.Add(new RFCTable((string)p.Attribute("n"), cols));
            }
            return f;
        }

        private XElement dataTable(string name)
        {
            return data.Elements("table").FirstOrDefault(e => (string)e.Attribute("name") == (name ?? string.Empty).Trim().ToUpperInvariant())
                ?? throw new ERPException("Table " + name + " not found (TABLE_NOT_AVAILABLE)");
        }

        private RFCFunction call(XElement fx, string language)
        {
            var f = new RFCFunction(null);
            SapXml.Function(f, fx);
            if (f.Name == "RFC_READ_TABLE")
            {
                readTable(f, language);
                return f;
            }
            if (dictionaryCall(f))
                return f;
            XElement d = data.Elements("function").First(e => (string)e.Attribute("name") == f.Name);
            // Exports take the file's values; each table takes the rows of its source table whose
            // columns match every non-empty import of the same name.
            foreach (XElement p in d.Elements("export"))
                f.Exports[(string)p.Attribute("n")].ParamValue = SapXml.FromText(f.Exports[(string)p.Attribute("n")].Type, p.Value);
            foreach (XElement p in d.Elements("table"))
            {
                RFCTable t = f.Tables[(string)p.Attribute("n")];
                t.Rows.Clear();
                foreach (string[] row in rows(dataTable((string)p.Attribute("source"))))
                {
                    bool keep = f.Imports.Cast<RFCParameter>().All(i =>
                    {
                        int c = t.Columns.IndexOf(i.Name);
                        string v = SapXml.ToText(i.ParamValue).Trim();
                        return c < 0 || v.Length == 0 || row[c] == v;
                    });
                    if (!keep) continue;
                    RFCStructure s = t.AddRow();
                    for (int c = 0; c < t.Columns.Count && c < row.Length; c++)
                        s[c] = SapXml.FromText(t.Columns[c].Type, row[c]);
                }
            }
            return f;
        }

        static IEnumerable<string[]> rows(XElement parent)
        {
            return parent.Elements("row").Select(r => r.Elements("v").Select(v => v.Value).ToArray());
        }

        /// <summary>RFC_READ_TABLE: the chosen fields (all when none) of the rows matching OPTIONS, as fixed-width lines.</summary>
        private void readTable(RFCFunction f, string language)
        {
            XElement t = dataTable((string)f.Imports["QUERY_TABLE"].ParamValue);
            var fields = t.Elements("field").ToList();
            var names = fields.Select(e => (string)e.Attribute("n")).ToList();
            var wanted = f.Tables["FIELDS"].Rows.Cast<RFCStructure>().Select(s => ((string)s["FIELDNAME"]).Trim().ToUpperInvariant()).ToList();
            if (wanted.Count == 0) wanted = names;
            foreach (string w in wanted)
                if (!names.Contains(w))
                    throw new ERPException("Field " + w + " not valid for table " + (string)t.Attribute("name") + " (FIELD_NOT_VALID)");

            RFCTable ft = f.Tables["FIELDS"];
            ft.Rows.Clear();
            int offset = 0;
            var cut = new List<(int index, int length)>();
            foreach (string w in wanted)
            {
                XElement fe = fields[names.IndexOf(w)];
                int length = (int?)fe.Attribute("l") ?? 10;
                RFCStructure s = ft.AddRow();
                s["FIELDNAME"] = w;
                s["OFFSET"] = offset.ToString("000000");
                s["LENGTH"] = length.ToString("000000");
                s["TYPE"] = SapXml.AbapOf(SapXml.TypeOf((string)fe.Attribute("type")));
                s["DECIMALS"] = ((int?)fe.Attribute("d") ?? 0).ToString("000000");
                s["FIELDTEXT"] = (string)fe.Attribute("x") ?? string.Empty;
                cut.Add((names.IndexOf(w), length));
                offset += length;
            }

            RFCTable dt = f.Tables["DATA"];
            dt.Rows.Clear();
            if ((string)f.Imports["NO_DATA"].ParamValue == "X")
                return;
            string where = string.Join(" ", f.Tables["OPTIONS"].Rows.Cast<RFCStructure>().Select(s => (string)s["TEXT"]));
            var condition = new Where(where, language);
            int skip = (int)f.Imports["ROWSKIPS"].ParamValue, count = (int)f.Imports["ROWCOUNT"].ParamValue;
            foreach (string[] row in rows(t).Where(r => condition.Matches(names, r)).Skip(skip))
            {
                if (count > 0 && dt.RowCount >= count) break;
                dt.AddRow()["WA"] = string.Concat(cut.Select(c => (c.index < row.Length ? row[c.index] : string.Empty).PadRight(c.length).Substring(0, c.length)));
            }
        }

        #endregion

        #region queries and cubes

        private XElement findQuery(XElement m)
        {
            return data.Elements("query").FirstOrDefault(q => (string)q.Attribute("n") == (string)m.Attribute("n")
                    && ((string)q.Attribute("group") ?? string.Empty) == ((string)m.Attribute("group") ?? string.Empty)
                    && ((string)q.Attribute("area") ?? "StandardArea") == ((string)m.Attribute("area") ?? "StandardArea"))
                ?? throw new ERPException("Query " + (string)m.Attribute("n") + " not found in user group " + (string)m.Attribute("group"));
        }

        private XElement query(XElement m)
        {
            XElement q = findQuery(m);
            return new XElement("query", q.Attributes(), q.Elements("field"), q.Elements("sel"));
        }

        private XElement runQuery(XElement m)
        {
            XElement q = findQuery(m);
            var fields = q.Elements("field").Select(f => (string)f.Attribute("n")).ToList();
            IEnumerable<string[]> result = rows(q);
            foreach (XElement sel in m.Elements("sel"))
            {
                var ranges = sel.Elements("range").ToList();
                if (ranges.Count == 0) continue;
                XElement def = q.Elements("sel").First(s => (string)s.Attribute("n") == (string)sel.Attribute("n"));
                int c = fields.IndexOf((string)def.Attribute("field"));
                if (c < 0) continue;
                result = result.Where(r => inRanges(r[c], ranges)).ToList();
            }
            int max = (int?)m.Attribute("maxrows") ?? 0;
            if (max > 0) result = result.Take(max);
            return new XElement("rows", result.Select(r => new XElement("r", r.Select(v => new XElement("v", v)))));
        }

        /// <summary>Includes are or-ed, then any exclude that matches drops the value.</summary>
        static bool inRanges(string value, List<XElement> ranges)
        {
            Func<XElement, bool> hit = r => Where.Compare(value, (string)r.Attribute("option"), (string)r.Attribute("low"), (string)r.Attribute("high"));
            var inc = ranges.Where(r => (string)r.Attribute("sign") != "Exclude").ToList();
            return (inc.Count == 0 || inc.Any(hit)) && !ranges.Where(r => (string)r.Attribute("sign") == "Exclude").Any(hit);
        }

        private XElement findCube(string name)
        {
            return data.Elements("cube").FirstOrDefault(c => (string)c.Attribute("n") == name || "[" + (string)c.Attribute("n") + "]" == name)
                ?? throw new ERPException("Cube " + name + " not found");
        }

        private XElement cube(string name)
        {
            XElement c = findCube(name);
            return new XElement("cube", c.Attributes(), c.Elements().Where(e => e.Name != "row"));
        }

        private XElement members(XElement m)
        {
            XElement c = findCube((string)m.Attribute("cube"));
            XElement v = c.Elements("variable").First(e => (string)e.Attribute("n") == (string)m.Attribute("var"));
            XElement dim = c.Elements("dimension").FirstOrDefault(d => "[" + (string)d.Attribute("n") + "]" == (string)v.Attribute("refdim") || (string)d.Attribute("n") == (string)v.Attribute("refdim"));
            return new XElement("members", dim?.Elements("member"));
        }

        static string unbracket(string s)
        {
            s = s.Trim();
            return s.StartsWith("[") && s.EndsWith("]") ? s.Substring(1, s.Length - 2) : s;
        }

        /// <summary>
        /// Runs a flat MDX statement: measures ON COLUMNS, a cross join of dimension member sets ON
        /// ROWS, FROM [cube], SAP VARIABLES on the variables' reference dimensions. Rows with the same
        /// dimension members are summed.
        /// </summary>
        private XElement mdx(string text)
        {
            Match from = Regex.Match(text, @"FROM\s+\[([^\]]+)\]", RegexOptions.IgnoreCase);
            if (!from.Success) throw new ERPException("MDX: FROM missing");
            XElement c = findCube(from.Groups[1].Value);
            int onColumns = text.IndexOf("ON COLUMNS", StringComparison.OrdinalIgnoreCase);
            if (onColumns < 0) throw new ERPException("MDX: ON COLUMNS missing");
            var measures = Regex.Matches(text.Substring(0, onColumns), @"\[Measures\]\.\[([^\]]+)\]", RegexOptions.IgnoreCase).Cast<Match>().Select(x => x.Groups[1].Value).ToList();

            var dims = new List<(string dim, HashSet<string> only)>();
            var props = new List<(string dim, string prop)>();
            int onRows = text.IndexOf("ON ROWS", StringComparison.OrdinalIgnoreCase);
            if (onRows > onColumns)
            {
                string axis = text.Substring(onColumns + 11, onRows - onColumns - 11);
                axis = Regex.Replace(axis, @"^\s*,?\s*NON EMPTY", string.Empty, RegexOptions.IgnoreCase);
                int dp = axis.IndexOf("DIMENSION PROPERTIES", StringComparison.OrdinalIgnoreCase);
                if (dp >= 0)
                {
                    foreach (Match p in Regex.Matches(axis.Substring(dp), @"\[([^\]]+)\]\.\[([^\]]+)\]"))
                        props.Add((p.Groups[1].Value, p.Groups[2].Value));
                    axis = axis.Substring(0, dp);
                }
                foreach (string part in axis.Split('*'))
                {
                    Match all = Regex.Match(part, @"\[([^\]]+)\]\.\[LEVEL01\]\.MEMBERS", RegexOptions.IgnoreCase);
                    if (all.Success) { dims.Add((all.Groups[1].Value, null)); continue; }
                    var set = Regex.Matches(part, @"\[([^\]]+)\]\.\[([^\]]+)\]").Cast<Match>().ToList();
                    if (set.Count == 0) throw new ERPException("MDX: unexpected row axis part " + part.Trim());
                    dims.Add((set[0].Groups[1].Value, new HashSet<string>(set.Select(x => x.Groups[2].Value))));
                }
            }

            var filters = new List<(string dim, XElement range)>();
            int sv = text.IndexOf("SAP VARIABLES", StringComparison.OrdinalIgnoreCase);
            if (sv >= 0)
                foreach (Match v in Regex.Matches(text.Substring(sv), @"\[([^\]]+)\]\s+(INCLUDING|EXCLUDING)\s+'([^']*)'(?::'([^']*)')?", RegexOptions.IgnoreCase))
                {
                    XElement var = c.Elements("variable").FirstOrDefault(e => (string)e.Attribute("n") == v.Groups[1].Value)
                        ?? throw new ERPException("MDX: variable " + v.Groups[1].Value + " unknown");
                    filters.Add((unbracket((string)var.Attribute("refdim")), new XElement("range",
                        new XAttribute("sign", v.Groups[2].Value.ToUpperInvariant() == "EXCLUDING" ? "Exclude" : "Include"),
                        new XAttribute("option", v.Groups[4].Success ? "Between" : "Equals"),
                        new XAttribute("low", v.Groups[3].Value), new XAttribute("high", v.Groups[4].Value))));
                }

            Func<XElement, string, string> valueOf = (row, n) => row.Elements("v").FirstOrDefault(e => (string)e.Attribute("n") == n)?.Value ?? string.Empty;
            var groups = new Dictionary<string, (string[] keys, double[] sums)>();
            var order = new List<string>();
            foreach (XElement row in c.Elements("row"))
            {
                if (dims.Any(d => d.only != null && !d.only.Contains(valueOf(row, d.dim)))) continue;
                if (filters.GroupBy(f => f.dim).Any(g => !inRanges(valueOf(row, g.Key), g.Select(f => f.range).ToList()))) continue;
                string[] keys = dims.Select(d => valueOf(row, d.dim)).ToArray();
                string key = string.Join("\u0001", keys);
                if (!groups.TryGetValue(key, out var g))
                {
                    g = (keys, new double[measures.Count]);
                    groups[key] = g;
                    order.Add(key);
                }
                for (int i = 0; i < measures.Count; i++)
                {
                    string mv = valueOf(row, measures[i]);
                    g.sums[i] += mv.Length == 0 ? 0 : double.Parse(mv, CultureInfo.InvariantCulture);
                }
            }

            Func<string, string, string> caption = (dim, member) =>
                (string)c.Elements("dimension").FirstOrDefault(d => (string)d.Attribute("n") == dim)?.Elements("member")
                    .FirstOrDefault(x => (string)x.Attribute("n") == member)?.Attribute("caption") ?? member;
            var answer = new XElement("result",
                dims.Select(d => new XElement("col", new XAttribute("n", d.dim))),
                props.Select(p => new XElement("col", new XAttribute("n", p.prop))),
                measures.Select(x => new XElement("col", new XAttribute("n", x), new XAttribute("t", "num"))));
            foreach (string key in order)
            {
                var g = groups[key];
                answer.Add(new XElement("r", g.keys.Select(k => new XElement("v", k)),
                    props.Select(p => new XElement("v", caption(p.dim, g.keys[dims.FindIndex(d => d.dim == p.dim)]))),
                    g.sums.Select(s => new XElement("v", s.ToString(CultureInfo.InvariantCulture)))));
            }
            return answer;
        }

        #endregion

        /// <summary>Sends a registered program the calls and IDocs the data file lists for it.</summary>
        private void push(SapLink link, string program)
        {
            int tid = 0;
            foreach (XElement item in data.Elements("outbound").Where(o => (string)o.Attribute("program") == program).Elements())
            {
                string what = item.Name.LocalName + " " + ((string)item.Attribute("function") ?? (string)item.Attribute("type"));
                try
                {
                    if (item.Name == "call")
                    {
                        var f = new RFCFunction((string)item.Attribute("function"));
                        foreach (XElement i in item.Elements("import"))
                            f.Imports.Add(new RFCParameter((string)i.Attribute("n"), RFCTYPE.TYPE_STRING, 0, 0) { ParamValue = i.Value });
                        link.Call(new XElement("call", SapXml.Function(f, true)));
                    }
                    else
                        link.Call(new XElement("idoc", new XAttribute("tid", "STANDIN" + (++tid).ToString("000000")), item.Attributes(), item.Elements()));
                    lock (Delivered) Delivered.Add(what + ": ok");
                }
                catch (Exception ex)
                {
                    lock (Delivered) Delivered.Add(what + ": " + ex.Message);
                }
                Log?.Invoke(Delivered.Last());
            }
        }
    }
}
