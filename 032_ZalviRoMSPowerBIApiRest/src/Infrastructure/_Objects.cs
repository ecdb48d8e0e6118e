/*
 * Builds the JSON bodies sent for dataset creation and refresh, and turns data readers into row
 * sources. Dataset.FromDataSet, Table.FromDataTable and Column.FromDataColumn copy an ADO.NET
 * DataSet level by level, and ToJson on each level nests its children's output into name, tables
 * and columns by string formatting. RowsProviderWithDataReader reads column metadata once when it
 * is built, then lazily yields each row's values in the same ordinal order. Extensions adds name
 * lookups over dataset and group arrays and a report array conversion.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace ZalviRo.MS.PowerBI.Api.Rest.Infrastructure
{
    /// <summary>
    /// Specifies whether email notifications are sent after the refresh operation completes.
    /// </summary>
    internal enum DatasetRefreshNotifyOption
    {
        NoNotification,

        MailOnCompletion,

        MailOnFailure
    }

    /// <summary>
    /// Represents the parameters of the refresh dataset request;
    /// https://docs.microsoft.com/en-us/rest/api/power-bi/datasets/refreshdataset
    /// </summary>
    internal class DatasetRefreshParameters
    {
        /// <summary>
        /// Specifies whether email notifications are sent after the refresh operation completes.
        /// </summary>
        public DatasetRefreshNotifyOption NotifyOption { get; set; }

        /// <summary>
        /// Json representation of the parameters
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            var sb = new StringBuilder();
            // Doubled braces are literal braces in string.Format; for example MailOnCompletion
            // gives {"notifyOption": "MailOnCompletion" }, and AppendLine then adds a newline.
            var json = string.Format("{{\"notifyOption\": \"{0}\" }}", NotifyOption.ToString());

            sb.AppendLine(json);

            return sb.ToString();
        }
    }

    internal class Column : IColumn
    {
        public string Name { get; set; }
        public Type Type { get; set; }

        public string ToJson()
        {
            /**
             {
                "name": "Product",
                "dataType": "string"
            }, 
             **/
            var sb = new StringBuilder();
            var typeName = string.Empty;
            // Type.Name of Nullable<int> is "Nullable`1", so the check below swaps in the single
            // generic argument's name, "Int32", before mapping.
            var typeString = Type.Name;
            //Nullable type?
            if (typeString.StartsWith("Nullable") && Type.GenericTypeArguments != null && Type.GenericTypeArguments.Length == 1)
                typeString = Type.GenericTypeArguments[0].Name;

            // Int32 and Int64 both map to "Int64", Boolean to "bool", Double and DateTime to
            // themselves, and any other type, such as Decimal, Single or Guid, falls back to
            // "string".
            switch (typeString)
            {
                case nameof(Int32):
                case nameof(Int64):
                    typeName = nameof(Int64);
                    break;
                case nameof(Double):
                    typeName = nameof(Double);
                    break;
                case nameof(Boolean):
                    typeName = "bool";
                    break;
                case nameof(DateTime):
                    typeName = nameof(DateTime);
                    break;
                default:
                    typeName = "string";
                    break;
            }

            // For example, a column named Product of type int? produces { "name": "Product",
            // "dataType": "Int64" }.
            sb.Append(string.Format("{{ \"name\": \"{0}\", \"dataType\": \"{1}\" }}",
                Name,
                typeName));

            return sb.ToString();
        }

        public static Column FromDataColumn(DataColumn dc)
        {
            return new Column
            {
                Name = dc.ColumnName,
                Type = dc.DataType,
            };
        }
    }

    internal class Dataset
    {
        public string Name { get; set; }
        public List<Table> Tables { get; set; }

        public string ToJson()
        {
            var sb = new StringBuilder();
            // Opens the dataset object and its tables array; the loop below appends each table,
            // and "]}" closes both.
            sb.AppendLine(string.Format("{{\"name\": \"{0}\",\"tables\": [", Name));

            var i = 0;
            var count = Tables.Count;
            {
                foreach (var t in Tables)
                {
                    // A comma goes before every table except the first, so two tables give T1, a
                    // newline, a comma line and then T2. An empty list yields the name followed by
                    // an empty tables array.
                    if (i > 0)
                        sb.AppendLine(",");
                    sb.Append(t.ToJson());
                    sb.AppendLine(string.Empty);
                    i++;
                }
                sb.Append("]}");
            }

            return sb.ToString();
        }


        /// <summary>
        /// Converts the tables in ds.Tables order, so the JSON lists them in the same order.
        /// </summary>
        public static Dataset FromDataSet(DataSet ds)
        {

            var result = new Dataset
            {
                Name = ds.DataSetName,
                Tables = new List<Table>()
            };


            foreach (var t in ds.Tables)
            {
                result.Tables.Add(Table.FromDataTable(t as DataTable));
            }

            return result;
        }

    }

    public static class Extensions
    {

        public static IPBIDataset GetDataset(
            this IPBIDataset[] datasets,
            string datasetName, bool throwIfNotFound = false)
        {


            // Matches with == on strings, which is exact and case-sensitive; if several datasets
            // share a name, the first one wins.
            var result = datasets
                .Where(d => d.name == datasetName)
                .FirstOrDefault();
            // Returns null when nothing matches unless throwIfNotFound is set, in which case it
            // throws with the name, or an empty name for null.
            if (result == null & throwIfNotFound)
                throw new Exception($"Dataset [{datasetName ?? string.Empty}] was not found.");

            return result;
        }

        public static IPBIGroup GetGroup(
    this IPBIGroup[] groups,
    string groupName, bool throwIfNotFound = false)
        {


            // Same rule as GetDataset: first exact, case-sensitive match, with null or an
            // exception when nothing matches.
            var result = groups
                .Where(d => d.name == groupName)
                .FirstOrDefault();
            if (result == null & throwIfNotFound)
                throw new Exception($"Group [{groupName ?? string.Empty}] was not found.");

            return result;
        }


        /// <summary>
        /// Copies each PBIReport into a List&lt;IPBIReport&gt; so the result array's element type
        /// is the interface.
        /// </summary>
        public static IPBIReport[] ToIPBIReportArray(this PBIReport[] tab)
        {
            var tList = new List<IPBIReport>();
            foreach (var t in tab)
            {
                tList.Add(t);
            }
            return tList.ToArray();
        }
    }

    /// <summary>
    /// Column provider with iDataReader
    /// </summary>
    internal class RowsProviderWithDataReader : IRowsProvider
    {
        IDataReader _reader = null;
        /// <summary>
        /// Filled once in the constructor from the reader's field metadata; AsEnumerable uses its
        /// length as the number of values per row.
        /// </summary>
        IColumn[] _columns;
        bool _disposed;
        /// <summary>
        /// When true, Dispose also disposes the wrapped reader; when false, the caller keeps
        /// ownership of it.
        /// </summary>
        bool _autoDisposeReader = true;

        public RowsProviderWithDataReader(IDataReader reader, bool autoDisposeReader = true)
        {
            _reader = reader;
            _autoDisposeReader = autoDisposeReader;

            // Reads only FieldCount, GetName and GetFieldType, so no rows are consumed here; the
            // default table name "Table1" is dropped.
            _columns = Table.FromDataReader(reader).Columns.ToArray();
        }

        ~RowsProviderWithDataReader()
        {
            Dispose();
        }

        /// <summary>
        /// Deferred: nothing is read until enumeration starts, and each Read advances the shared
        /// reader, so a second enumeration gets only the rows not yet consumed. Each row gets a new
        /// array, so yielded arrays do not share storage.
        /// </summary>
        public IEnumerable<object[]> AsEnumerable()
        {
            while (_reader.Read())
            {
                var data = new object[_columns.Length];

                for (int i = 0; i < _columns.Length; i++)
                {
                    // Values come back as the reader provides them, so null fields arrive as
                    // DBNull.Value.
                    data[i] = _reader.GetValue(i);
                }

                yield return data;
            }
            yield break;
        }

        public IColumn[] Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Runs only once, whether it is called directly or from the finalizer.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (_reader != null)
                {
                    if (_autoDisposeReader) _reader.Dispose();
                    _reader = null;
                }
            }
        }
    }

    internal class RowsProviderWithDataTable : RowsProviderWithDbDataReader
    {
        /// <summary>
        /// CreateDataReader returns a DataTableReader, which is a DbDataReader, and it is disposed
        /// with the provider because autoDisposeReader keeps its default of true.
        /// </summary>
        public RowsProviderWithDataTable(DataTable dt) : base(dt.CreateDataReader())
        {
        }
    }

    internal class RowsProviderWithDbDataReader : RowsProviderWithDataReader
    {
        /// <summary>
        /// Only narrows the accepted reader type to DbDataReader and passes it to the base
        /// constructor.
        /// </summary>
        public RowsProviderWithDbDataReader(System.Data.Common.DbDataReader reader, bool autoDisposeReader = true) :
            base(reader, autoDisposeReader)
        {
        }
    }

    class JsonHelper
    {
    }

    internal class Table
    {
        public string Name { get; set; }
        public List<Column> Columns { get; set; }
        public string ToJson()
        {
            var sb = new StringBuilder();
            // For example, table Sales with one int column gives {"name": "Sales", "columns": [{
            // "name": ..., "dataType": "Int64" }, a newline and "]}".
            sb.Append(string.Format("{{\"name\": \"{0}\", ", Name));
            sb.Append(string.Format("\"columns\": ["));
            var i = 0;
            var count = Columns.Count;
            {
                foreach (var c in Columns)
                {
                    // Writes a comma before every column after the first, and AppendLine ends each
                    // column with a newline.
                    if (i > 0)
                        sb.AppendLine(",");
                    sb.AppendLine(c.ToJson());
                    i++;
                }
                sb.Append("]}");
            }

            return sb.ToString();
        }

        public static Table FromDataTable(DataTable dt)
        {
            var result = new Table
            {
                Name = dt.TableName,
                Columns = new List<Column>()
            };

            // Keeps the dt.Columns order, which sets the order of columns in the schema JSON.
            foreach (var c in dt.Columns)
            {
                result.Columns.Add(Column.FromDataColumn(c as DataColumn));
            }

            return result;
        }

        public static Table FromDataReader(IDataReader reader, string name = "Table1")
        {
            var result = new Table
            {
                Name = name,
                Columns = new List<Column>()
            };

            // Adds one Column per field in ordinal order, which matches the GetValue(i) order
            // AsEnumerable uses, so row values line up with Columns.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                result.Columns.Add(new Column
        {
                    Name = reader.GetName(i),
                    Type = reader.GetFieldType(i),
                });
            }

            return result;
        }
    }
}
