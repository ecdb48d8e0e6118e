// Stand-in for the commercial SAP connector ERPConnect (not served by any registry): the RFC
// client classes the code calls. Calls go over TCP to the stand-in SAP system (stubs/SapSystem),
// which serves tables, function modules, BW queries/cubes and IDocs from its data file.
// LIC never grants a licence: no key is valid here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ERPConnect
{
    public enum RFCTYPE
    {
        TYPE_CHAR = 0, TYPE_DATE = 1, TYPE_BCD = 2, TYPE_TIME = 3, TYPE_HEX = 4, TYPE_ITAB = 5, TYPE_NUM = 6,
        TYPE_FLOAT = 7, TYPE_INT = 8, TYPE_INT2 = 9, TYPE_INT1 = 10, TYPE_STRUCTURE = 17, TYPE_STRING = 29, TYPE_XSTRING = 30,
        DATE = TYPE_DATE, TIME = TYPE_TIME, RFCTYPE_INT = TYPE_INT, RFCTYPE_STRING = TYPE_STRING,
    }

    public class ERPException : Exception
    {
        public ERPException(string message) : base(message) { }
    }

    /// <summary>Licence registration. The stand-in has no valid key: SetLic grants nothing.</summary>
    public static class LIC
    {
        public static void SetLic(string key)
        {
        }
    }

    public static class ConversionUtils
    {
        public static string NetDate2SAPDate(DateTime date)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>yyyyMMdd to a date; the empty date (blank or 00000000) gives DateTime.MinValue.</summary>
        public static DateTime SAPDate2NetDate(string date)
        {
            if (string.IsNullOrWhiteSpace(date) || date.Trim('0', ' ').Length == 0)
                return DateTime.MinValue;
            return DateTime.ParseExact(date.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }

    public class RFCTableColumn
    {
        public RFCTableColumn(string name, RFCTYPE type, int length, int decimals, string description)
        {
            Name = name; Type = type; Length = length; Decimals = decimals; Description = description;
        }
        public string Name { get; set; }
        public RFCTYPE Type { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public string Description { get; set; }
    }

    public class RFCTableColumnCollection : IEnumerable
    {
        private readonly List<RFCTableColumn> list = new List<RFCTableColumn>();
        public int Count => list.Count;
        public RFCTableColumn this[int index] => list[index];
        public RFCTableColumn this[string name] => list.FirstOrDefault(c => c.Name == name) ?? throw new ERPException("Column " + name + " not found");
        public int IndexOf(string name) => list.FindIndex(c => c.Name == name);
        public void Add(RFCTableColumn column) => list.Add(column);
        public RFCTableColumn Add(string name, int length, int decimals, RFCTYPE type)
        {
            var c = new RFCTableColumn(name, type, length, decimals, null);
            list.Add(c);
            return c;
        }
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>One structure, or one row of a table: values by column.</summary>
    public class RFCStructure
    {
        private readonly object[] values;
        public RFCStructure(RFCTableColumnCollection columns)
        {
            Columns = columns;
            values = new object[columns.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = SapXml.FromText(columns[i].Type, string.Empty);
        }
        public RFCTableColumnCollection Columns { get; }
        public object this[int index] { get => values[index]; set => values[index] = value; }
        public object this[string name]
        {
            get => values[index(name)];
            set => values[index(name)] = value;
        }
        int index(string name)
        {
            int i = Columns.IndexOf(name);
            if (i < 0) throw new ERPException("Field " + name + " not found");
            return i;
        }
    }

    public class RFCStructureCollection : IEnumerable
    {
        private readonly List<RFCStructure> list = new List<RFCStructure>();
        public int Count => list.Count;
        public RFCStructure this[int index] => list[index];
        public void Add(RFCStructure s) => list.Add(s);
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class RFCTable
    {
        public RFCTable(string name, RFCTableColumnCollection columns)
        {
            Name = name;
            Columns = columns;
        }
        public string Name { get; set; }
        public RFCTableColumnCollection Columns { get; }
        public RFCStructureCollection Rows { get; } = new RFCStructureCollection();
        public int RowCount => Rows.Count;
        public RFCStructure this[int index] => Rows[index];
        public void Clear() => Rows.Clear();
        public RFCStructure AddRow()
        {
            var s = new RFCStructure(Columns);
            Rows.Add(s);
            return s;
        }

        /// <summary>A DataTable with one column per field (typed as the field's values) and the rows.</summary>
        public DataTable ToADOTable()
        {
            var dt = new DataTable(Name);
            foreach (RFCTableColumn c in Columns)
                dt.Columns.Add(c.Name, SapXml.FromText(c.Type, string.Empty).GetType());
            foreach (RFCStructure s in Rows)
            {
                DataRow r = dt.NewRow();
                for (int i = 0; i < Columns.Count; i++)
                    r[i] = s[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }
    }

    public class RFCTableCollection : IEnumerable
    {
        private readonly List<RFCTable> list = new List<RFCTable>();
        public int Count => list.Count;
        public RFCTable this[int index] => list[index];
        public RFCTable this[string name] => list.FirstOrDefault(t => t.Name == name) ?? throw new ERPException("Table " + name + " not found");
        public void Add(RFCTable t) => list.Add(t);
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class RFCParameter
    {
        public RFCParameter(string name, RFCTYPE type, int length, int decimals)
        {
            Name = name; Type = type; Length = length; Decimals = decimals;
        }
        public string Name { get; set; }
        public RFCTYPE Type { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public string Description { get; set; }
        public bool Optional { get; set; }
        /// <summary>A value, or an RFCStructure (TYPE_STRUCTURE), or an RFCTable (TYPE_ITAB).</summary>
        public object ParamValue { get; set; }
        /// <summary>True for a structured parameter: a structure or a table.</summary>
        public bool IsStructure() => Type == RFCTYPE.TYPE_STRUCTURE || Type == RFCTYPE.TYPE_ITAB;
        public bool IsTable() => Type == RFCTYPE.TYPE_ITAB;
    }

    public class RFCParameterCollection : IEnumerable
    {
        private readonly List<RFCParameter> list = new List<RFCParameter>();
        public int Count => list.Count;
        public RFCParameter this[int index] => list[index];
        public RFCParameter this[string name] => list.FirstOrDefault(p => p.Name == name) ?? throw new ERPException("Parameter " + name + " not found");
        public void Add(RFCParameter p) => list.Add(p);
        public RFCParameter Add(string name, RFCTYPE type)
        {
            var p = new RFCParameter(name, type, 0, 0);
            list.Add(p);
            return p;
        }
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class RFCFunction
    {
        public RFCFunction(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
        public R3Connection Connection { get; set; }
        public RFCParameterCollection Imports { get; } = new RFCParameterCollection();
        public RFCParameterCollection Exports { get; } = new RFCParameterCollection();
        public RFCParameterCollection Changings { get; } = new RFCParameterCollection();
        public RFCTableCollection Tables { get; } = new RFCTableCollection();

        /// <summary>Runs the function module on the connection's system and takes back exports, changings and tables.</summary>
        public void Execute()
        {
            if (Connection == null)
                throw new ERPException("No connection attached to function " + Name);
            SwapSides(this);
            XElement answer;
            try
            {
                answer = Connection.Link.Call(new XElement("call", SapXml.Function(this, true)));
            }
            finally
            {
                SwapSides(this);
            }
            SapXml.Function(this, answer.Element("f"));
            SwapSides(this);
        }

        /// <summary>
        /// The system names parameters from the function module's side (its imports are what the
        /// caller sends); the client names them from the caller's side: Exports go to the system,
        /// Imports come back. The wire carries the module's side.
        /// </summary>
        internal static void SwapSides(RFCFunction f)
        {
            var sent = f.Imports.Cast<RFCParameter>().ToList();
            var back = f.Exports.Cast<RFCParameter>().ToList();
            f.Imports.Clear();
            f.Exports.Clear();
            foreach (RFCParameter p in back) f.Imports.Add(p);
            foreach (RFCParameter p in sent) f.Exports.Add(p);
        }

        public string SaveToXML()
        {
            return SapXml.Function(this, false).ToString();
        }

        public void LoadFromXML(TextReader reader)
        {
            SapXml.Function(this, XElement.Parse(reader.ReadToEnd()));
        }
    }

    public class R3Connection : IDisposable
    {
        private SapLink link;

        public string Host { get; set; }
        public int SystemNumber { get; set; }
        public string Client { get; set; }
        public string Language { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string LogDir { get; set; }
        public string LogonGroup { get; set; }
        public string MessageServer { get; set; }
        public string SID { get; set; }
        public bool UseGui { get; set; }
        public bool MultithreadingEnvironment { get; set; }
        public bool IsOpen => link != null;
        /// <summary>Set at logon from the system's answer.</summary>
        public bool IsUnicode { get; private set; }

        public SapLink Link => link ?? throw new ERPException("Connection is not open");
        /// <summary>The RFC library handle of the open connection (registered with stubs/SapRfc), IntPtr.Zero when closed.</summary>
        public IntPtr RFCHandle { get; private set; }

        public void Open()
        {
            Open(false);
        }

        /// <summary>With load balancing the message server names the host (the stand-in has one application server).</summary>
        public void Open(bool loadBalancing)
        {
            Close();
            string host = loadBalancing && !string.IsNullOrEmpty(MessageServer) ? MessageServer : Host;
            SapLink l = SapLink.Connect(host, 3300 + SystemNumber);
            try
            {
                XElement answer = l.Call(new XElement("logon", new XAttribute("client", Client ?? string.Empty),
                    new XAttribute("user", UserName ?? string.Empty), new XAttribute("password", Password ?? string.Empty),
                    new XAttribute("language", Language ?? string.Empty)));
                IsUnicode = (bool?)answer.Attribute("unicode") ?? true;
            }
            catch
            {
                l.Dispose();
                throw;
            }
            link = l;
            RFCHandle = SapRfc.RfcLibrary.Open(host + " " + SystemNumber.ToString("00"), UserName);
        }

        public void Close()
        {
            if (link != null)
            {
                link.Dispose();
                link = null;
                SapRfc.RfcLibrary.Close(RFCHandle);
                RFCHandle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>Asks the system for the interface of a function module.</summary>
        public RFCFunction CreateFunction(string name)
        {
            XElement answer = Link.Call(new XElement("interface", new XAttribute("n", name)));
            var f = new RFCFunction(name);
            SapXml.Function(f, answer.Element("f"));
            RFCFunction.SwapSides(f);
            f.Connection = this;
            return f;
        }

        public BW.BWCube CreateBWCube(string name)
        {
            return new BW.BWCube(this, Link.Call(new XElement("cube", new XAttribute("n", name))));
        }

        public Queries.Query CreateQuery(Queries.WorkSpace workSpace, string userGroup, string name)
        {
            return new Queries.Query(this, Link.Call(new XElement("query", new XAttribute("area", workSpace.ToString()),
                new XAttribute("group", userGroup ?? string.Empty), new XAttribute("n", name))));
        }
    }
}
