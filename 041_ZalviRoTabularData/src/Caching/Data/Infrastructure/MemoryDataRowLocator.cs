/*
 * Holds one compressed row set produced by MemoryDataRowWriter and decodes it lazily into rows of
 * a DataTable built from the entity's fields.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Data.Infrastructure
{
    internal class MemoryDataRowLocator : IDataRowLocator
    {
        private MemoryStream _entityData;
        private DataTable _dt;

        public MemoryDataRowLocator(IEntity entity, MemoryStream data)
        {
            _entityData = data;
            _dt = entity.Fields.CreateDataTable();
            // Capacity equals the compressed byte count because MemoryDataRowWriter.Close trims
            // the capacity to the stream length.
            Length = data.Capacity;
        }

        public IEnumerable<DataRow> GetRows()
        {
            // Copying the buffer gives each enumeration its own stream position, so several
            // callers can replay the rows independently.
            var rows = MemoryDataRowWriter.GetRows(new MemoryStream(_entityData.ToArray()), _dt);
            return rows;
        }

        public long Length { get; private set; }
    }
}
