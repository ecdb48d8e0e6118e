// Stand-in for the report engine's queries (d7vnrtEXLib, the absent native engine): a query of the
// stand-in's XML project runs its SQL over the project's SQLite database with its parameters and
// hands its rows back in batches, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace d7vnrtEXLib
{
    public class ZalviRoQueryItemsX : ZalviRoQueryItemsXO
    {
        private readonly ZalviRoProjectX _project;

        internal ZalviRoQueryItemsX(ZalviRoProjectX project)
        {
            _project = project;
        }

        private IEnumerable<XElement> Elements => _project.Root.Elements("query");

        /// <summary>An unknown name throws, as the engine refuses it.</summary>
        public IZalviRoPrjItemQueryBase this[string ItemName]
        {
            get
            {
                XElement query = Elements.FirstOrDefault(e => string.Equals((string)e.Attribute("name"), ItemName, StringComparison.OrdinalIgnoreCase));
                if (query == null)
                    throw new ArgumentException("The project holds no query named '" + ItemName + "'.", nameof(ItemName));
                return new ZalviRoQueryX(_project, query);
            }
        }

        public int Count => Elements.Count();

        public IEnumerator GetEnumerator()
        {
            return Elements.Select(e => new ZalviRoQueryX(_project, e)).ToList().GetEnumerator();
        }
    }

    /// <summary>A query: &lt;query name details visible&gt; with &lt;sql&gt;, &lt;parameter&gt; and &lt;column&gt; elements.</summary>
    public class ZalviRoQueryX : IZalviRoPrjItemQueryBase2
    {
        private readonly ZalviRoProjectX _project;
        private readonly XElement _query;

        internal ZalviRoQueryX(ZalviRoProjectX project, XElement query)
        {
            _project = project;
            _query = query;
        }

        internal ZalviRoProjectX Project => _project;

        internal string Sql => (string)_query.Element("sql") ?? string.Empty;

        internal IEnumerable<XElement> ParameterElements => _query.Elements("parameter");

        internal List<ZalviRoColumnX> GetColumns()
        {
            return _query.Elements("column").Select(e => new ZalviRoColumnX(e)).ToList();
        }

        public tagZalviRoProjectItemType Type => tagZalviRoProjectItemType.ZalviRoPrjItemQuery;

        public string Name => (string)_query.Attribute("name");

        public string NameOut => (string)_query.Attribute("nameOut") ?? Name;

        public bool Visible => (bool?)_query.Attribute("visible") ?? true;

        public string Details => (string)_query.Attribute("details") ?? string.Empty;

        public string DefaultDestination => (string)_query.Attribute("destination") ?? string.Empty;

        public IZalviRoSqlBase Data => GetData2(false);

        /// <summary>Named Parameters as the engine's dispatch interface names it (late-bound callers, 129).</summary>
        [System.Runtime.CompilerServices.IndexerName("Parameters")]
        public ZalviRoParametersXO this[int WndParent] => new ZalviRoParametersX(ParameterElements);

        public void SaveXML(string FileName)
        {
            new XDocument(new XElement(_query)).Save(FileName);
        }

        public string GetXML()
        {
            return _query.ToString();
        }

        public IZalviRoSqlBase GetData2(bool ensureQuietMode)
        {
            return new ZalviRoSqlBaseX(new ZalviRoDataX(this));
        }

        public bool ODataEnabled => (bool?)_query.Attribute("odata") ?? false;

        public int ODataCacheMode => (int?)_query.Attribute("odataCacheMode") ?? 0;

        public int ODataCacheDelay => (int?)_query.Attribute("odataCacheDelay") ?? 0;

        public int ODataCacheDelayUnit => (int?)_query.Attribute("odataCacheDelayUnit") ?? 0;

        public bool ODataGlobalCache => (bool?)_query.Attribute("odataGlobalCache") ?? false;

        /// <summary>The query's SQL as the database runs it; the alias is the project's (attribute alias).</summary>
        public string GetNativeSQL(out object sourceAlias, object extra)
        {
            sourceAlias = (string)_project.Root.Attribute("alias") ?? string.Empty;
            return Sql;
        }
    }

    public class ZalviRoSqlBaseX : IZalviRoSqlBase
    {
        internal ZalviRoSqlBaseX(IZalviRoData data)
        {
            Data = data;
        }

        public IZalviRoData Data { get; }
    }

    /// <summary>A query's result: runs the SQL on the first FirstRows and reads the rows in batches.</summary>
    public class ZalviRoDataX : IZalviRoData3
    {
        /// <summary>Rows handed back per FirstRows/NextRows call.</summary>
        public const int BatchSize = 100;

        private readonly ZalviRoQueryX _query;
        private readonly List<ZalviRoColumnX> _columns;
        private readonly string _moniker = "ZalviRoData:" + Guid.NewGuid().ToString("N");
        private SQLiteConnection _connection;
        private SQLiteDataReader _reader;

        internal ZalviRoDataX(ZalviRoQueryX query)
        {
            _query = query;
            _columns = query.GetColumns();
        }

        public ZalviRoColumnsXO Columns => new ZalviRoColumnsX(_columns);

        public dynamic FirstRows()
        {
            AbortRow();
            string path = _query.Project.DatabasePath;
            if (!File.Exists(path))
                throw new FileNotFoundException("The project's database does not exist.", path);
            _connection = new SQLiteConnection("Data Source=" + path + ";FailIfMissing=True");
            _connection.Open();
            using (var command = _connection.CreateCommand())
            {
                command.CommandText = _query.Sql;
                foreach (XElement parameter in _query.ParameterElements)
                {
                    var p = new ZalviRoParameterX(parameter);
                    command.Parameters.AddWithValue("@" + p.Name, ZalviRoColumnX.ToType(p.Value, (tagZalviRoDataType)(int)p.Type));
                }
                _reader = command.ExecuteReader();
            }
            return NextRows();
        }

        /// <summary>The next batch of rows, each an object[] in column order; an empty batch when none are left.</summary>
        public dynamic NextRows()
        {
            var rows = new List<object[]>();
            while (_reader != null && rows.Count < BatchSize && _reader.Read())
            {
                var row = new object[_columns.Count];
                for (int i = 0; i < row.Length && i < _reader.FieldCount; i++)
                    row[i] = ZalviRoColumnX.ToType(_reader.GetValue(i), _columns[i].Type);
                rows.Add(row);
            }
            if (rows.Count < BatchSize)
                AbortRow();
            return rows.ToArray();
        }

        /// <summary>Stops the reading and closes the database.</summary>
        public bool AbortRow()
        {
            bool wasReading = _reader != null;
            _reader?.Dispose();
            _reader = null;
            _connection?.Dispose();
            _connection = null;
            return wasReading;
        }

        public string GetID7DataMonikerName(object extra)
        {
            return _moniker;
        }
    }

    public class ZalviRoColumnsX : ZalviRoColumnsXO
    {
        private readonly List<ZalviRoColumnX> _columns;

        internal ZalviRoColumnsX(List<ZalviRoColumnX> columns)
        {
            _columns = columns;
        }

        /// <summary>By zero-based position, or by name or heading.</summary>
        public ZalviRoColumnXO this[object Variant]
        {
            get
            {
                if (Variant is string name)
                    return _columns.First(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Heading, name, StringComparison.OrdinalIgnoreCase));
                return _columns[Convert.ToInt32(Variant, CultureInfo.InvariantCulture)];
            }
        }

        public int Count => _columns.Count;

        public IEnumerator GetEnumerator()
        {
            return _columns.GetEnumerator();
        }
    }

    /// <summary>&lt;column name type length decimals heading description/&gt;.</summary>
    public class ZalviRoColumnX : ZalviRoColumnXO
    {
        private readonly XElement _column;

        internal ZalviRoColumnX(XElement column)
        {
            _column = column;
        }

        public string Name => (string)_column.Attribute("name");

        public tagZalviRoDataType Type => ParseType((string)_column.Attribute("type"));

        public int Length => (int?)_column.Attribute("length") ?? 0;

        public short Decimal => (short?)(int?)_column.Attribute("decimals") ?? 0;

        public string Heading => (string)_column.Attribute("heading") ?? Name;

        public string Description => (string)_column.Attribute("description") ?? string.Empty;

        /// <summary>string, long, double, date, time, timestamp; anything else is unknown.</summary>
        internal static tagZalviRoDataType ParseType(string type)
        {
            switch ((type ?? string.Empty).ToLowerInvariant())
            {
                case "string": return tagZalviRoDataType.d7tString;
                case "long": return tagZalviRoDataType.d7tLong;
                case "double": return tagZalviRoDataType.d7tDouble;
                case "date": return tagZalviRoDataType.d7tDate;
                case "time": return tagZalviRoDataType.d7tTime;
                case "timestamp": return tagZalviRoDataType.d7tTimeStamp;
                default: return tagZalviRoDataType.d7tUnknown;
            }
        }

        /// <summary>A value as the engine gives it for the type; a database NULL becomes null.</summary>
        internal static object ToType(object value, tagZalviRoDataType type)
        {
            if (value == null || value == DBNull.Value || (value is string s && s.Length == 0 && type != tagZalviRoDataType.d7tString))
                return null;
            switch (type)
            {
                case tagZalviRoDataType.d7tString: return Convert.ToString(value, CultureInfo.InvariantCulture);
                case tagZalviRoDataType.d7tLong: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case tagZalviRoDataType.d7tDouble: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case tagZalviRoDataType.d7tDate:
                case tagZalviRoDataType.d7tTime:
                case tagZalviRoDataType.d7tTimeStamp: return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                default: return value;
            }
        }
    }

    public class ZalviRoParametersX : ZalviRoParametersXO
    {
        private readonly List<ZalviRoParameterX> _parameters;

        internal ZalviRoParametersX(IEnumerable<XElement> parameters)
        {
            _parameters = parameters.Select(e => new ZalviRoParameterX(e)).ToList();
        }

        /// <summary>By zero-based position or by name.</summary>
        public ZalviRoParameterXO this[object Variant]
        {
            get
            {
                if (Variant is string name)
                    return _parameters.First(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                return _parameters[Convert.ToInt32(Variant, CultureInfo.InvariantCulture)];
            }
        }

        public int Count => _parameters.Count;

        public IEnumerator GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }
    }

    /// <summary>&lt;parameter name type&gt;value&lt;/parameter&gt;; a value set is kept in the project.</summary>
    public class ZalviRoParameterX : ZalviRoParameterXO
    {
        private readonly XElement _parameter;

        internal ZalviRoParameterX(XElement parameter)
        {
            _parameter = parameter;
        }

        public string Name => (string)_parameter.Attribute("name");

        public tagZalviRoDataTypeEnum Type => (tagZalviRoDataTypeEnum)(int)ZalviRoColumnX.ParseType((string)_parameter.Attribute("type"));

        public object Value
        {
            get { return _parameter.Value; }
            set { _parameter.Value = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty; }
        }

        /// <summary>The value as it was given (the stand-in keeps no keyword apart from it); read late-bound by 129.</summary>
        public string ValueKeyword => _parameter.Value;
    }
}
