using System;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Reader
{
    /// <summary>
    /// Gives the rows of another reader with one more int column, named idName and placed at
    /// idOrdinal, numbering the rows from 1 as IdManager does.
    /// </summary>
    public class DataReaderWithAutomaticID : DbDataReaderBase
    {
        private IDataReader reader;
        private string idName;
        private int idOrdinal;
        private int id;

        public DataReaderWithAutomaticID(IDataReader reader, string idName, int idOrdinal = 0)
        {
            this.reader = reader;
            this.idName = idName;
            this.idOrdinal = idOrdinal;
        }

        protected override DataTable doGetSchemaTable()
        {
            var schema = reader.GetSchemaTable().Copy();
            var row = schema.NewRow();
            row[SchemaTableColumn.ColumnName] = idName;
            row[SchemaTableColumn.DataType] = typeof(int);
            row[SchemaTableColumn.AllowDBNull] = false;
            schema.Rows.InsertAt(row, idOrdinal);
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                schema.Rows[i][SchemaTableColumn.ColumnOrdinal] = i;
            }
            schema.AcceptChanges();
            return schema;
        }

        protected override object doGetData(int i)
        {
            if (i == idOrdinal)
                return id;
            return reader.GetValue(i < idOrdinal ? i : i - 1);
        }

        public override bool Read()
        {
            if (!reader.Read())
                return false;
            id = IdManager.NextId(id);
            return true;
        }

        public override void Close()
        {
            base.Close();
            reader.Close();
        }
    }
}
