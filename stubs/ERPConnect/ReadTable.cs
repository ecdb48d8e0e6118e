// Stand-in for the commercial SAP connector ERPConnect (not served by any registry): ReadTable,
// which reads a table of the SAP system through the function module RFC_READ_TABLE (fixed-width
// rows cut by the FIELDS offsets), as one result or package by package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ERPConnect.Utils
{
    public class ReadTableField
    {
        public string FieldName { get; set; }
        public string Description { get; set; }
        public string ABAPType { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public int Offset { get; set; }
    }

    public class ReadTableFieldCollection : IEnumerable
    {
        private readonly List<ReadTableField> list = new List<ReadTableField>();
        public int Count => list.Count;
        public ReadTableField this[int index] => list[index];
        public void Add(ReadTableField f) => list.Add(f);
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class ReadTable
    {
        public delegate void OnIncomingPackage(ReadTable Sender, DataTable PackageResult);
        public event OnIncomingPackage IncomingPackage;

        private readonly R3Connection connection;
        private readonly List<string> criteria = new List<string>();

        public ReadTable(R3Connection connection)
        {
            this.connection = connection;
        }

        public string TableName { get; set; }
        public ReadTableFieldCollection Fields { get; } = new ReadTableFieldCollection();
        /// <summary>0 reads every row.</summary>
        public int RowCount { get; set; }
        public int PackageSize { get; set; } = 10000;
        public bool RaiseIncomingPackageEvent { get; set; }
        public DataTable Result { get; private set; }

        public void AddField(string name)
        {
            Fields.Add(new ReadTableField { FieldName = name });
        }

        /// <summary>One line of the WHERE condition, passed on as an OPTIONS line.</summary>
        public void AddCriteria(string criteria)
        {
            this.criteria.Add(criteria);
        }

        /// <summary>Fills Fields with every field of TableName, reading no rows.</summary>
        public void RetrieveAllFieldsOfTable()
        {
            Fields.Clear();
            call(0, 0, true);
        }

        public void Run()
        {
            if (!RaiseIncomingPackageEvent)
            {
                Result = call(0, RowCount, false);
                return;
            }
            int read = 0;
            while (true)
            {
                int ask = PackageSize <= 0 ? RowCount : (RowCount > 0 ? Math.Min(PackageSize, RowCount - read) : PackageSize);
                DataTable package = call(read, ask, false);
                read += package.Rows.Count;
                if (package.Rows.Count > 0 && IncomingPackage != null)
                    IncomingPackage(this, package);
                if (ask <= 0 || package.Rows.Count < ask || (RowCount > 0 && read >= RowCount))
                    break;
            }
        }

        private DataTable call(int skip, int count, bool noData)
        {
            RFCFunction f = connection.CreateFunction("RFC_READ_TABLE");
            f.Exports["QUERY_TABLE"].ParamValue = TableName;
            f.Exports["ROWSKIPS"].ParamValue = skip;
            f.Exports["ROWCOUNT"].ParamValue = count;
            f.Exports["NO_DATA"].ParamValue = noData ? "X" : string.Empty;
            foreach (string c in criteria)
                f.Tables["OPTIONS"].AddRow()["TEXT"] = c;
            foreach (ReadTableField field in Fields)
                f.Tables["FIELDS"].AddRow()["FIELDNAME"] = field.FieldName;
            f.Execute();

            Fields.Clear();
            var result = new DataTable(TableName);
            foreach (RFCStructure s in f.Tables["FIELDS"].Rows)
            {
                var field = new ReadTableField
                {
                    FieldName = ((string)s["FIELDNAME"]).Trim(),
                    Offset = int.Parse((string)s["OFFSET"], CultureInfo.InvariantCulture),
                    Length = int.Parse((string)s["LENGTH"], CultureInfo.InvariantCulture),
                    ABAPType = ((string)s["TYPE"]).Trim(),
                    Decimals = int.Parse((string)s["DECIMALS"], CultureInfo.InvariantCulture),
                    Description = ((string)s["FIELDTEXT"]).TrimEnd(),
                };
                Fields.Add(field);
                result.Columns.Add(field.FieldName, typeof(string));
            }
            foreach (RFCStructure s in f.Tables["DATA"].Rows)
            {
                string wa = (string)s["WA"];
                DataRow r = result.NewRow();
                int i = 0;
                foreach (ReadTableField field in Fields)
                {
                    r[i++] = field.Offset >= wa.Length ? string.Empty
                        : wa.Substring(field.Offset, Math.Min(field.Length, wa.Length - field.Offset)).TrimEnd();
                }
                result.Rows.Add(r);
            }
            return result;
        }
    }
}
