using ZalviRo.Data.Reader;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Misc;
using DDIXLib;
using System;
using System.Data;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel.Data
{
    internal class SchemaBuilder
    {
        public SchemaTable SchemaTable { get; private set; }

        public SchemaBuilder()
        {
        }

        #region Build DataTable Schema

        SchemaTableColumns _stc;

        /// <summary>
        /// Build the Schema Table
        /// </summary>
        public SchemaTable BuildSchemaTable(DDIXLib.IDdi _modelDdiCnx)
        {
            // The culture is switched for the build and restored when the using block ends.
            using (new SetResetCultureInfo())
            {
                SchemaTable = new SchemaTable(typeof(System.Data.SqlDbType), typeof(DDIXLib.DDI_DataTypes));
                // The invariant locale keeps values in the schema table independent of the user's
                // culture.
                SchemaTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
                _stc = new SchemaTableColumns(SchemaTable);

                int nFields = _modelDdiCnx.GetFieldCount();

                string name;
                int ddiType;
                int len;
                short dec;
                int nullable;
                // DDI field numbers start at 1, while ordinals written to the schema start at 0.
                for (short i = 1; i <= nFields; ++i)
                {
                    name = _modelDdiCnx.Describe(i, out ddiType, out len, out dec, out nullable);
                    // Only a nullable value of exactly 1 counts as nullable; any other value gives
                    // false.
                    AddColumn(name, (DDIXLib.DDI_DataTypes)ddiType, len, dec, (nullable == 1));
                }

                return SchemaTable;
            }
        }

        /// <summary>
        /// The ordinal counter is never reset, so calling BuildSchemaTable again on the same
        /// builder continues numbering from the last column.
        /// </summary>
        int _columnindex = 0;

        /// <summary>
        /// The DDI type is mapped first to a SqlDbType and then to a .NET type; these three types
        /// fill the type columns of the row.
        /// </summary>
        private void AddColumn(string name, DDIXLib.DDI_DataTypes ddiType, int len, short dec, bool nullable)
        {
            SqlDbType sqlDbType = Common.Helper.DDIDataType2SqlDbType(ddiType);
            Type sysType = Converter.SqlDbTypeToSystemType(sqlDbType);

            // Add a new value to the schema table
            DataRow myrow = SchemaTable.NewRow();
            myrow[_stc.ColumnName] = name;              // Name of the data column.
            myrow[_stc.ColumnOrdinal] = _columnindex++; // The column ordinal, starting at 0.
            myrow[_stc.ColumnSize] = len;               // The column size.
            myrow[_stc.DotNetType] = sysType;           // .Net type (E.g. System.String), if one is available.  Same value as DataTypeName.  System.DBNull when a null value is found, or is unmapped.  System.String when an unrecognized object is found.
            myrow[_stc.DataType] = sysType;             // same as above
            myrow[_stc.NonVersionedProviderType] = sqlDbType;// The column nonversioned provider-specific type.
            myrow[_stc.ProviderType] = sqlDbType;       // The column's provider-specific data type.
            myrow[_stc.ProviderSpecificDataType] = ddiType; // The column's provider-specific data type.
            myrow[_stc.DataTypeName] = sysType.ToString();// The data source-specific data type name.
            // Precision is always 255, whatever the column type.
            myrow[_stc.NumericPrecision] = (byte)255;   // The maximum precision of the column or zero if precision is not applicable.
            myrow[_stc.NumericScale] = dec;             // The scale of the column or zero if scale is not applicable.
            myrow[_stc.AllowDBNull] = nullable;         // If true, the data source specifies that Null values can be stored in this column; a value of false specifies that the data source does not allow Null and throws an exception if you try to store a Null.
            myrow[_stc.IsLong] = false;                 // Please note that although ADO.NET is not aware of the IsLong concept, DDI is and use it to handle internally Blob columns.
            myrow[_stc.IsUnique] = false;               // This column is not mapped.  DDI 2.4 had a unique constraint available on columns/indexes but DDI 2.6 does not anymore.
            myrow[_stc.IsRowVersion] = false;           // This column is not mapped
            myrow[_stc.IsReadOnly] = false;             // This column is not mapped
            myrow[_stc.IsColumnSet] = false;            // This column is not mapped
            myrow[_stc.BaseColumnName] = name;          // The name of the database column.  For selects, this is the same as the ColumnName.
            SchemaTable.Rows.Add(myrow);
            // The row is accepted right away so the schema table holds no pending changes.
            myrow.AcceptChanges();
        }
        #endregion // Build DataTable Schema
    }
}
