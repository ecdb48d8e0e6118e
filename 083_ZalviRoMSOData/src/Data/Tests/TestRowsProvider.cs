/*
 * Generates synthetic rows for tests. Every field is a nullable VARCHAR of length 128 named
 * field0, field1 and so on. Each cell holds "data row,column" text, except on the diagonal where
 * row and column indexes match, which is null. GetData flattens any IRowsProvider into text for
 * comparing output.
 */
using ZalviRo.MS.OData.Metadata;
using DDIXLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviRo.MS.OData.Data.Tests
{
    public class TestRowsProvider : IRowsProvider
    {
        private IFieldInfo[] _fields;

        public int FieldCount { get; set; }
        public int RowsCount { get; set; }
        public TestRowsProvider(int nFields = 3, int nRows = 10)
        {
            this.FieldCount = nFields;
            this.RowsCount = nRows;

            _fields = new IFieldInfo[nFields];
            for(int i = 0; i < nFields; i++)
            {
                _fields[i] = new FieldInfo()
                {
                    Name = "field" + i.ToString(),
                    DdiType = DDI_DataTypes.TYP_VARCHAR,
                    Length = 128,
                    Nullable = true
                };
            }
        }

        public IFieldInfo[] Fields => _fields;

        /// <summary>
        /// Example with three fields: row 0 is null, "data 0,1", "data 0,2"; row 1 is "data 1,0",
        /// null, "data 1,2"; from row 3 on no cell is null. Row width follows FieldCount at
        /// enumeration time, while Fields keeps the count given to the constructor.
        /// </summary>
        public IEnumerable<string[]> AsEnumerable()
        {
            int nFields = this.FieldCount;

            for (int j = 0; j < this.RowsCount; j++)
            {
                var row = new string[nFields];
                for (int i = 0; i < nFields; i++)
                {
                    if (j == i)
                    {
                        row[i] = null;
                    }
                    else
                    {
                        row[i] = string.Format("data {0},{1}", j, i);
                    }
                }
                yield return row;
            }
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// Each value, or &lt;null&gt;, is followed by ", ", the last one too, and each row ends
        /// with Environment.NewLine.
        /// </summary>
        public static string GetData(IRowsProvider rowsProvider)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var row in rowsProvider.AsEnumerable())
            {
                foreach (var col in row)
                {
                    sb.Append(col ?? "<null>");
                    sb.Append(", ");
                }
                sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }
    }
}
