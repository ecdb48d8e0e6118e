/*
 * Supplies synthetic rows for tests. The constructor builds a fixed set of nullable varchar field
 * descriptions, and each enumeration generates rows of formatted strings with a diagonal of nulls.
 * GetData flattens any row provider into one text block, so test output can be compared as a
 * single string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalviRo.MS.OData.Data.Tests
{
    public class TestRowsProvider : IRowsProvider
    {
        #region Fields

        /// <summary>
        /// Sized once by the constructor. Later changes to FieldCount do not resize it, so rows can
        /// then differ in length from Fields.
        /// </summary>
        Metadata.IFieldInfo[] _fields;

        #endregion

        public int FieldCount { get; set; }
        public int RowsCount { get; set; }

        #region Constructor & Destructor

        public TestRowsProvider(int nFields = 3, int nRows = 10)
        {
            FieldCount = nFields;
            RowsCount = nRows;

            _fields = new Metadata.FieldInfo[nFields];
            for (int i = 0; i < nFields; i++)
                _fields[i] = new Metadata.FieldInfo()
                {
                    Name = "field" + i,
                    DdiType = DDIXLib.DDI_DataTypes.TYP_VARCHAR,
                    Length = 128,
                    Nullable = true
                };
        }
        #endregion

        #region IRowsProvider

        public Metadata.IFieldInfo[] Fields
        {
            get { return _fields; }
        }

        public IEnumerable<string[]> AsEnumerable()
        {
            // A cell is null where the row index equals the column index. With the defaults (3
            // fields, 10 rows), rows 0, 1 and 2 each hold one null, at columns 0, 1 and 2, and
            // rows 3 to 9 hold none; other cells read like "data 4,1".
            for (int i = 0; i < RowsCount; i++)
            {
                // A new array is made for each row, so a caller can keep earlier rows after the
                // iterator moves on.
                var ret = new string[FieldCount];
                for (int j = 0; j < FieldCount; j++)
                    if (i == j)
                        ret[j] = null;
                    else
                        ret[j] = string.Format("data {0},{1}", i, j);

                yield return ret;
            }
        }

        #region IDisposable

        bool _disposed = false;

        public virtual void Dispose()
        {
            // Only sets the flag, and repeated calls do nothing.
            if (!_disposed)
            {
                _disposed = true;
            }
        }
        #endregion
        #endregion

        #region utility
        /// <summary>
        /// Null cells print as &lt;null&gt;, and every cell, including the last, is followed by a
        /// comma and a space. So the default provider's first line is "&lt;null&gt;, data 0,1, data
        /// 0,2, " followed by a newline.
        /// </summary>
        public static string GetData(IRowsProvider rowsProvider)
        {
            var sb = new StringBuilder();
            foreach (var entry in rowsProvider.AsEnumerable())
            {
                foreach(var s in entry)
                {
                    sb.Append(s ?? "<null>");
                    sb.Append(", ");
                }
                sb.Append(Environment.NewLine);
            }

            return sb.ToString();
        }
        #endregion
    }
}
