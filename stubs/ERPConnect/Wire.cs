// Stand-in for the commercial SAP connector ERPConnect (not served by any registry): the wire
// format shared by the stand-in connector classes and the stand-in SAP system (stubs/SapSystem).
// Each message is one XML element sent as a length-prefixed UTF-8 string over TCP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;

namespace ERPConnect
{
    /// <summary>One TCP link to the stand-in SAP system: request/answer frames of XML.</summary>
    public class SapLink : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public SapLink(TcpClient tcp)
        {
            this.tcp = tcp;
            var s = tcp.GetStream();
            reader = new BinaryReader(s, System.Text.Encoding.UTF8);
            writer = new BinaryWriter(s, System.Text.Encoding.UTF8);
        }

        /// <summary>Host may carry a SAP router string ("/H/router/S/3299/H/host"): the last /H/ part is the host.</summary>
        public static SapLink Connect(string host, int port)
        {
            host = (host ?? string.Empty).Trim();
            int h = host.LastIndexOf("/H/", StringComparison.OrdinalIgnoreCase);
            if (h >= 0)
                host = host.Substring(h + 3).Split('/')[0];
            if (host.Length == 0)
                throw new ERPException("No host given");
            try
            {
                return new SapLink(new TcpClient(host, port));
            }
            catch (SocketException ex)
            {
                throw new ERPException("Connect to SAP gateway failed: " + host + ":" + port + " (" + ex.Message + ")");
            }
        }

        /// <summary>sapgwNN and a system number NN both go to port 33NN.</summary>
        public static int PortOf(string gatewayService)
        {
            string digits = new string((gatewayService ?? string.Empty).Where(char.IsDigit).ToArray());
            return 3300 + (digits.Length == 0 ? 0 : int.Parse(digits, CultureInfo.InvariantCulture));
        }

        public void Send(XElement message)
        {
            lock (writer)
            {
                writer.Write(message.ToString(SaveOptions.DisableFormatting));
                writer.Flush();
            }
        }

        /// <summary>Null when the other side closed the link.</summary>
        public XElement Receive()
        {
            try
            {
                return XElement.Parse(reader.ReadString());
            }
            catch (EndOfStreamException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Sends a request and returns the answer; an "error" answer is thrown as ERPException.</summary>
        public XElement Call(XElement request)
        {
            lock (this)
            {
                Send(request);
                XElement answer = Receive();
                if (answer == null)
                    throw new ERPException("Connection to SAP system closed");
                if (answer.Name == "error")
                    throw new ERPException(answer.Value);
                return answer;
            }
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }

    /// <summary>Writes and reads functions, parameters, structures and tables as XML.</summary>
    public static class SapXml
    {
        public static string ToText(object value)
        {
            if (value == null) return string.Empty;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object FromText(RFCTYPE type, string text)
        {
            text = text ?? string.Empty;
            switch (type)
            {
                case RFCTYPE.TYPE_INT:
                case RFCTYPE.TYPE_INT1:
                case RFCTYPE.TYPE_INT2:
                    return text.Trim().Length == 0 ? 0 : int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case RFCTYPE.TYPE_FLOAT:
                    return text.Trim().Length == 0 ? 0d : double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case RFCTYPE.TYPE_BCD:
                    return text.Trim().Length == 0 ? 0m : decimal.Parse(text.Trim(), CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }

        public static RFCTYPE TypeOf(string name)
        {
            if (string.IsNullOrEmpty(name)) return RFCTYPE.TYPE_CHAR;
            switch (name.ToUpperInvariant())
            {
                case "C": case "CHAR": return RFCTYPE.TYPE_CHAR;
                case "D": case "DATE": case "DATS": return RFCTYPE.TYPE_DATE;
                case "T": case "TIME": case "TIMS": return RFCTYPE.TYPE_TIME;
                case "P": case "BCD": case "DEC": case "CURR": case "QUAN": return RFCTYPE.TYPE_BCD;
                case "X": case "HEX": case "BYTE": return RFCTYPE.TYPE_HEX;
                case "N": case "NUM": case "NUMC": return RFCTYPE.TYPE_NUM;
                case "F": case "FLOAT": case "FLTP": return RFCTYPE.TYPE_FLOAT;
                case "I": case "INT": case "INT4": return RFCTYPE.TYPE_INT;
                case "INT2": return RFCTYPE.TYPE_INT2;
                case "INT1": return RFCTYPE.TYPE_INT1;
                case "G": case "STRING": return RFCTYPE.TYPE_STRING;
                case "Y": case "XSTRING": return RFCTYPE.TYPE_XSTRING;
                case "STRUCTURE": return RFCTYPE.TYPE_STRUCTURE;
                case "ITAB": case "TABLE": return RFCTYPE.TYPE_ITAB;
                default: return (RFCTYPE)Enum.Parse(typeof(RFCTYPE), name, true);
            }
        }

        /// <summary>The ABAP one-letter code of an RFC type (as in DD03L/RFC_READ_TABLE FIELDS).</summary>
        public static string AbapOf(RFCTYPE type)
        {
            switch (type)
            {
                case RFCTYPE.TYPE_DATE: return "D";
                case RFCTYPE.TYPE_TIME: return "T";
                case RFCTYPE.TYPE_BCD: return "P";
                case RFCTYPE.TYPE_HEX: return "X";
                case RFCTYPE.TYPE_NUM: return "N";
                case RFCTYPE.TYPE_FLOAT: return "F";
                case RFCTYPE.TYPE_INT: return "I";
                case RFCTYPE.TYPE_INT2: return "s";
                case RFCTYPE.TYPE_INT1: return "b";
                case RFCTYPE.TYPE_STRING: return "g";
                case RFCTYPE.TYPE_XSTRING: return "y";
                default: return "C";
            }
        }

        static XElement column(RFCTableColumn c)
        {
            return new XElement("c", new XAttribute("n", c.Name), new XAttribute("t", c.Type.ToString()),
                new XAttribute("l", c.Length), new XAttribute("d", c.Decimals), new XAttribute("x", c.Description ?? string.Empty));
        }

        static RFCTableColumnCollection columns(XElement e)
        {
            var cols = new RFCTableColumnCollection();
            foreach (XElement c in e.Elements("c"))
                cols.Add(new RFCTableColumn((string)c.Attribute("n"), TypeOf((string)c.Attribute("t")),
                    (int?)c.Attribute("l") ?? 0, (int?)c.Attribute("d") ?? 0, (string)c.Attribute("x")));
            return cols;
        }

        static XElement row(RFCStructure s)
        {
            return new XElement("r", s.Columns.Cast<RFCTableColumn>().Select(c => new XElement("v", ToText(s[c.Name]))));
        }

        static void fill(RFCStructure s, XElement r)
        {
            int i = 0;
            foreach (XElement v in r.Elements("v"))
            {
                if (i < s.Columns.Count)
                    s[i] = FromText(s.Columns[i].Type, v.Value);
                i++;
            }
        }

        public static XElement Table(string tag, RFCTable t, bool values)
        {
            var e = new XElement(tag, new XAttribute("n", t.Name), new XAttribute("t", "ITAB"), t.Columns.Cast<RFCTableColumn>().Select(column));
            if (values)
                foreach (RFCStructure s in t.Rows)
                    e.Add(row(s));
            return e;
        }

        public static RFCTable Table(XElement e)
        {
            var t = new RFCTable((string)e.Attribute("n"), columns(e));
            foreach (XElement r in e.Elements("r"))
                fill(t.AddRow(), r);
            return t;
        }

        public static XElement Parameter(RFCParameter p, bool values)
        {
            if (p.Type == RFCTYPE.TYPE_ITAB)
                return Table("p", p.ParamValue as RFCTable ?? new RFCTable(p.Name, new RFCTableColumnCollection()), values);
            var e = new XElement("p", new XAttribute("n", p.Name), new XAttribute("t", p.Type.ToString()),
                new XAttribute("l", p.Length), new XAttribute("d", p.Decimals), new XAttribute("x", p.Description ?? string.Empty),
                new XAttribute("o", p.Optional));
            if (p.Type == RFCTYPE.TYPE_STRUCTURE)
            {
                var s = p.ParamValue as RFCStructure ?? new RFCStructure(new RFCTableColumnCollection());
                e.Add(s.Columns.Cast<RFCTableColumn>().Select(column));
                if (values) e.Add(row(s));
            }
            else if (values)
                e.Value = ToText(p.ParamValue);
            return e;
        }

        public static RFCParameter Parameter(XElement e)
        {
            RFCTYPE type = TypeOf((string)e.Attribute("t"));
            var p = new RFCParameter((string)e.Attribute("n"), type, (int?)e.Attribute("l") ?? 0, (int?)e.Attribute("d") ?? 0)
            {
                Description = (string)e.Attribute("x"),
                Optional = (bool?)e.Attribute("o") ?? false,
            };
            if (type == RFCTYPE.TYPE_ITAB)
                p.ParamValue = Table(e);
            else if (type == RFCTYPE.TYPE_STRUCTURE)
            {
                var s = new RFCStructure(columns(e));
                XElement r = e.Element("r");
                if (r != null) fill(s, r);
                p.ParamValue = s;
            }
            else if (!e.HasElements && e.Value.Length > 0)
                p.ParamValue = FromText(type, e.Value);
            return p;
        }

        public static XElement Function(RFCFunction f, bool values)
        {
            return new XElement("f", new XAttribute("n", f.Name),
                new XElement("i", f.Imports.Cast<RFCParameter>().Select(p => Parameter(p, values))),
                new XElement("e", f.Exports.Cast<RFCParameter>().Select(p => Parameter(p, values))),
                new XElement("c", f.Changings.Cast<RFCParameter>().Select(p => Parameter(p, values))),
                new XElement("t", f.Tables.Cast<RFCTable>().Select(t => Table("p", t, values))));
        }

        /// <summary>Fills f (interface and values) from XML written by Function.</summary>
        public static void Function(RFCFunction f, XElement e)
        {
            f.Name = (string)e.Attribute("n");
            f.Imports.Clear(); f.Exports.Clear(); f.Changings.Clear(); f.Tables.Clear();
            foreach (XElement p in e.Element("i").Elements("p")) f.Imports.Add(Parameter(p));
            foreach (XElement p in e.Element("e").Elements("p")) f.Exports.Add(Parameter(p));
            foreach (XElement p in e.Element("c").Elements("p")) f.Changings.Add(Parameter(p));
            foreach (XElement p in e.Element("t").Elements("p")) f.Tables.Add(Table(p));
        }
    }
}
