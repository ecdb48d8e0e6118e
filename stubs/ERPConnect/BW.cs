// Stand-in for the commercial SAP connector ERPConnect (not served by any registry): BW cubes
// (ERPConnect.BW). A cube's dimensions, measures, hierarchies and variables come from the stand-in
// SAP system; Execute builds a flat MDX statement from the selection and the system runs it over
// the cube rows of its data file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ERPConnect.Queries;

namespace ERPConnect.Environment
{
    public enum TableObjectType
    {
        Table, BWCube, InfoObjectMdxCube, BWVariable, InfoObjectHierachyCube, InfoObjectHierachy, InfoObjectIC, InfoObjectICDimension,
    }
}

namespace ERPConnect.BW
{
    public enum DimensionType { Normal, Time, KeyFigure, Unit }
    public enum BWVariableType { CharacteristicValue, NumericVariable, Hierarchy, Text }
    public enum BWVariableSelectionType { SingleValue, MultipleValues, Interval, ComplexVariable, AnySingleValue }

    /// <summary>Members of a dimension or hierarchy: UniqueName, MemberName, MemberCaption, ParentUniqueName.</summary>
    public class MembersDataTable : DataTable
    {
        public MembersDataTable(IEnumerable<XElement> members)
        {
            Columns.Add("UniqueName", typeof(string));
            Columns.Add("MemberName", typeof(string));
            Columns.Add("MemberCaption", typeof(string));
            Columns.Add("ParentUniqueName", typeof(string));
            foreach (XElement m in members)
                Rows.Add((string)m.Attribute("unique"), (string)m.Attribute("n"), (string)m.Attribute("caption"), (string)m.Attribute("parent"));
        }
    }

    public class Property
    {
        public string Name { get; set; }
        public bool SelectForFlatMDX { get; set; }
    }

    public class PropertyCollection : IEnumerable
    {
        private readonly List<Property> list = new List<Property>();
        public bool Contains(string name) => list.Any(p => p.Name == name);
        public Property this[string name] => list.FirstOrDefault(p => p.Name == name) ?? throw new ERPException("Property " + name + " not found");
        public void Add(Property p) => list.Add(p);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Hierarchy
    {
        private readonly XElement definition;
        public Hierarchy(XElement definition)
        {
            this.definition = definition;
        }
        public string Name => (string)definition.Attribute("n");
        public string Caption => (string)definition.Attribute("x") ?? Name;
        public MembersDataTable GetMembers() => new MembersDataTable(definition.Elements("member"));
    }

    public class HierarchyCollection : IEnumerable
    {
        private readonly List<Hierarchy> list = new List<Hierarchy>();
        public int Count => list.Count;
        public Hierarchy this[string name] => list.FirstOrDefault(h => h.Name == name) ?? throw new ERPException("Hierarchy " + name + " not found");
        public void Add(Hierarchy h) => list.Add(h);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Dimension
    {
        private readonly XElement definition;
        public Dimension(XElement definition, DimensionType type)
        {
            this.definition = definition;
            Type = type;
            foreach (XElement p in definition.Elements("property"))
                Properties.Add(new Property { Name = (string)p.Attribute("n") });
            foreach (XElement h in definition.Elements("hierarchy"))
                Hierarchies.Add(new Hierarchy(h));
        }
        public string Name => (string)definition.Attribute("n");
        public string Description => (string)definition.Attribute("x");
        /// <summary>[name] for a dimension, [Measures].[name] for a key figure.</summary>
        public string UniqueName => (Type == DimensionType.KeyFigure ? "[Measures]." : "") + "[" + Name + "]";
        /// <summary>ABAP data type of a key figure (DEC, FLTP, QUAN, CURR, INT4...): attribute dt of the data file.</summary>
        public string DataType => (string)definition.Attribute("dt");
        public int Decimals => (int?)definition.Attribute("d") ?? 0;
        public DimensionType Type { get; }
        public bool SelectForFlatMDX { get; set; }
        public PropertyCollection Properties { get; } = new PropertyCollection();
        public HierarchyCollection Hierarchies { get; } = new HierarchyCollection();
        public MembersDataTable GetMembers() => new MembersDataTable(definition.Elements("member"));
    }

    public class DimensionCollection : IEnumerable
    {
        private readonly List<Dimension> list = new List<Dimension>();
        public int Count => list.Count;
        public bool ContainsDimension(string name) => list.Any(d => d.Name == name || "[" + d.Name + "]" == name);
        public Dimension this[string name] => list.FirstOrDefault(d => d.Name == name || "[" + d.Name + "]" == name) ?? throw new ERPException("Dimension " + name + " not found");
        public Dimension this[int index] => list[index];
        public void Add(Dimension d) => list.Add(d);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class BWVariable
    {
        private readonly BWCube cube;
        public BWVariable(BWCube cube, XElement definition)
        {
            this.cube = cube;
            Name = (string)definition.Attribute("n");
            ReferenceDimensionName = (string)definition.Attribute("refdim");
            Type = (BWVariableType)Enum.Parse(typeof(BWVariableType), (string)definition.Attribute("type") ?? "CharacteristicValue");
            SelectionType = (BWVariableSelectionType)Enum.Parse(typeof(BWVariableSelectionType), (string)definition.Attribute("seltype") ?? "SingleValue");
            Caption = (string)definition.Attribute("x") ?? Name;
            Required = (bool?)definition.Attribute("required") ?? false;
        }
        public string Name { get; }
        public string Caption { get; }
        public bool Required { get; }
        public BWVariableType Type { get; }
        public BWVariableSelectionType SelectionType { get; }
        public string ReferenceDimensionName { get; }
        public Range SingleRange { get; set; } = new Range();
        public RangeCollection ComplexRanges { get; set; } = new RangeCollection();

        /// <summary>Members of the reference dimension, from index start, at most count.</summary>
        public MembersDataTable GetMembers(int start, int count)
        {
            XElement answer = cube.Connection.Link.Call(new XElement("members", new XAttribute("cube", cube.Name), new XAttribute("var", Name)));
            return new MembersDataTable(answer.Elements("member").Skip(start).Take(count));
        }

        /// <summary>The MDX text of the variable's value ("SAP VARIABLES" clause), or null when it has none.</summary>
        internal string ToMdx()
        {
            var parts = new List<string>();
            if (SelectionType != BWVariableSelectionType.MultipleValues && SelectionType != BWVariableSelectionType.ComplexVariable
                && !string.IsNullOrEmpty(SingleRange.LowValue))
                parts.Add(rangeMdx(SingleRange));
            foreach (Range r in ComplexRanges)
                parts.Add(rangeMdx(r));
            if (parts.Count == 0) return null;
            return string.Join(" ", parts.Select(p => "[" + Name + "] " + p));
        }

        static string rangeMdx(Range r)
        {
            string inc = r.Sign == Sign.Exclude ? "EXCLUDING" : "INCLUDING";
            if (r.Option == RangeOption.Between)
                return inc + " '" + r.LowValue + "':'" + r.HighValue + "'";
            return inc + " '" + r.LowValue + "'";
        }
    }

    public class BWVariableCollection : IEnumerable
    {
        private readonly List<BWVariable> list = new List<BWVariable>();
        public int Count => list.Count;
        public BWVariable this[string name] => list.FirstOrDefault(v => v.Name == name) ?? throw new ERPException("Variable " + name + " not found");
        public void Add(BWVariable v) => list.Add(v);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class BWCube
    {
        public BWCube(R3Connection connection, XElement definition)
        {
            Connection = connection;
            Name = (string)definition.Attribute("n");
            foreach (XElement d in definition.Elements("dimension"))
                Dimensions.Add(new Dimension(d, (string)d.Attribute("type") == "Time" ? DimensionType.Time : DimensionType.Normal));
            foreach (XElement m in definition.Elements("measure"))
                Measures.Add(new Dimension(m, DimensionType.KeyFigure));
            foreach (XElement v in definition.Elements("variable"))
                Variables.Add(new BWVariable(this, v));
        }

        public R3Connection Connection { get; }
        public string Name { get; }
        public DimensionCollection Dimensions { get; } = new DimensionCollection();
        public DimensionCollection Measures { get; } = new DimensionCollection();
        public BWVariableCollection Variables { get; } = new BWVariableCollection();

        /// <summary>
        /// SELECT {measures} ON COLUMNS, NON EMPTY [dim].[LEVEL01].MEMBERS * ... DIMENSION PROPERTIES ... ON ROWS
        /// FROM [cube] SAP VARIABLES ...
        /// </summary>
        public string GetFlatMDX()
        {
            var sb = new StringBuilder("SELECT {");
            sb.Append(string.Join(",", Measures.Cast<Dimension>().Where(m => m.SelectForFlatMDX).Select(m => "[Measures].[" + m.Name + "]")));
            sb.Append("} ON COLUMNS,");
            var dims = Dimensions.Cast<Dimension>().Where(d => d.SelectForFlatMDX).ToList();
            if (dims.Count > 0)
            {
                sb.Append(" NON EMPTY ");
                sb.Append(string.Join(" * ", dims.Select(d => "[" + d.Name + "].[LEVEL01].MEMBERS")));
                var props = dims.SelectMany(d => d.Properties.Cast<Property>().Where(p => p.SelectForFlatMDX).Select(p => "[" + d.Name + "].[" + p.Name + "]")).ToList();
                if (props.Count > 0)
                    sb.Append(" DIMENSION PROPERTIES ").Append(string.Join(",", props));
                sb.Append(" ON ROWS");
            }
            sb.Append(" FROM [").Append(Name).Append("]");
            var vars = Variables.Cast<BWVariable>().Select(v => v.ToMdx()).Where(v => v != null).ToList();
            if (vars.Count > 0)
                sb.Append(" SAP VARIABLES ").Append(string.Join(" ", vars));
            return sb.ToString();
        }

        public DataTable Execute()
        {
            var mdx = new MDXExecuter(Connection) { MDX = GetFlatMDX() };
            mdx.Execute();
            return mdx.Result;
        }
    }

    /// <summary>Runs an MDX statement on the system; the result has one column per row dimension, property and measure.</summary>
    public class MDXExecuter
    {
        private readonly R3Connection connection;
        public MDXExecuter(R3Connection connection)
        {
            this.connection = connection;
        }
        public string MDX { get; set; }
        public DataTable Result { get; private set; }

        public void Execute()
        {
            XElement answer = connection.Link.Call(new XElement("mdx", MDX));
            var dt = new DataTable();
            foreach (XElement c in answer.Elements("col"))
                dt.Columns.Add((string)c.Attribute("n"), (string)c.Attribute("t") == "num" ? typeof(double) : typeof(string));
            foreach (XElement r in answer.Elements("r"))
            {
                DataRow row = dt.NewRow();
                int i = 0;
                foreach (XElement v in r.Elements("v"))
                {
                    row[i] = dt.Columns[i].DataType == typeof(double)
                        ? (object)double.Parse(v.Value, System.Globalization.CultureInfo.InvariantCulture) : v.Value;
                    i++;
                }
                dt.Rows.Add(row);
            }
            Result = dt;
        }
    }
}
