// Stand-in for the commercial SAP connector ERPConnect (not served by any registry): ABAP queries
// (ERPConnect.Queries). A query's fields and selections come from the stand-in SAP system; Execute
// sends the selection ranges and gets back the rows the system filtered from its data file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace ERPConnect.Queries
{
    public enum WorkSpace { StandardArea, GlobalArea }
    public enum Sign { Include, Exclude }
    public enum RangeOption { Equals, NotEquals, Between, NotBetween, GreaterThan, GreaterOrEqual, LessThan, LessOrEqual, Contains, NotContains }
    public enum Kind { Parameter, SelectOption }

    public class Range
    {
        public Sign Sign { get; set; }
        public RangeOption Option { get; set; }
        public string LowValue { get; set; }
        public string HighValue { get; set; }

        internal XElement ToXml()
        {
            return new XElement("range", new XAttribute("sign", Sign), new XAttribute("option", Option),
                new XAttribute("low", LowValue ?? string.Empty), new XAttribute("high", HighValue ?? string.Empty));
        }
    }

    public class RangeCollection : IEnumerable
    {
        private readonly List<Range> list = new List<Range>();
        public int Count => list.Count;
        public Range this[int index] => list[index];
        public void Add(Range range) => list.Add(range);
        public void Add(string value) => Add(Sign.Include, RangeOption.Equals, value, string.Empty);
        public void Add(Sign sign, RangeOption option, string low, string high)
        {
            list.Add(new Range { Sign = sign, Option = option, LowValue = low, HighValue = high });
        }
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class QueryField
    {
        public QueryField(string name, string abapType, int length, int decimals, string description)
        {
            Name = name; ABAPType = abapType; Length = length; Decimals = decimals; Description = description;
        }
        public string Name { get; set; }
        public string ABAPType { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public string Description { get; set; }
    }

    public class QueryFieldCollection : IEnumerable
    {
        private readonly List<QueryField> list = new List<QueryField>();
        public int Count => list.Count;
        public QueryField this[int index] => list[index];
        public QueryField this[string name] => list.FirstOrDefault(f => f.Name == name) ?? throw new ERPException("Field " + name + " not found");
        public void Add(QueryField field) => list.Add(field);
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class QuerySelectionParameter
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string ABAPType { get; set; }
        public int Length { get; set; }
        public Kind Kind { get; set; }
        public bool Obligatory { get; set; }
        public bool NoDisplay { get; set; }
        public string DescriptionText { get; set; }
        public RangeCollection Ranges { get; } = new RangeCollection();
    }

    public class QuerySelectionParameterCollection : IEnumerable
    {
        private readonly List<QuerySelectionParameter> list = new List<QuerySelectionParameter>();
        public int Count => list.Count;
        public QuerySelectionParameter this[int index] => list[index];
        public QuerySelectionParameter this[string name] => list.FirstOrDefault(p => p.Name == name) ?? throw new ERPException("Selection parameter " + name + " not found");
        public void Add(QuerySelectionParameter p) => list.Add(p);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Query
    {
        private readonly R3Connection connection;
        private readonly string area;

        /// <summary>Built from the system's description of the query (fields and selections).</summary>
        public Query(R3Connection connection, XElement definition)
        {
            this.connection = connection;
            Name = (string)definition.Attribute("n");
            UserGroup = (string)definition.Attribute("group");
            area = (string)definition.Attribute("area");
            foreach (XElement f in definition.Elements("field"))
                Fields.Add(new QueryField((string)f.Attribute("n"), (string)f.Attribute("abap") ?? "C",
                    (int?)f.Attribute("l") ?? 0, (int?)f.Attribute("d") ?? 0, (string)f.Attribute("x")));
            foreach (XElement s in definition.Elements("sel"))
                SelectionParameters.Add(new QuerySelectionParameter
                {
                    Name = (string)s.Attribute("n"),
                    FieldName = (string)s.Attribute("field"),
                    ABAPType = (string)s.Attribute("abap") ?? "C",
                    Length = (int?)s.Attribute("l") ?? 0,
                    Kind = (string)s.Attribute("kind") == "Parameter" ? Kind.Parameter : Kind.SelectOption,
                    Obligatory = (bool?)s.Attribute("obligatory") ?? false,
                    NoDisplay = (bool?)s.Attribute("nodisplay") ?? false,
                    DescriptionText = (string)s.Attribute("x"),
                });
        }

        public string Name { get; }
        public string UserGroup { get; }
        public QueryFieldCollection Fields { get; } = new QueryFieldCollection();
        public QuerySelectionParameterCollection SelectionParameters { get; } = new QuerySelectionParameterCollection();
        /// <summary>0 returns every row.</summary>
        public int MaxRows { get; set; }
        public string Variant { get; set; }
        public DataTable Result { get; private set; }

        public void Execute()
        {
            var request = new XElement("runquery", new XAttribute("n", Name), new XAttribute("group", UserGroup ?? string.Empty),
                new XAttribute("area", area ?? string.Empty), new XAttribute("maxrows", MaxRows), new XAttribute("variant", Variant ?? string.Empty),
                SelectionParameters.Cast<QuerySelectionParameter>().Select(p => new XElement("sel", new XAttribute("n", p.Name),
                    p.Ranges.Cast<Range>().Select(r => r.ToXml()))));
            XElement answer = connection.Link.Call(request);
            var dt = new DataTable(Name);
            foreach (QueryField f in Fields)
                dt.Columns.Add(f.Name, typeof(string));
            foreach (XElement r in answer.Elements("r"))
                dt.Rows.Add(r.Elements("v").Select(v => (object)v.Value).ToArray());
            Result = dt;
        }
    }
}
