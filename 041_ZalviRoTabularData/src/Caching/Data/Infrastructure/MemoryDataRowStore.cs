/*
 * Stores rows by serializing them all at once through MemoryDataRowWriter into a compressed
 * in-memory buffer. It returns a MemoryDataRowLocator that replays them.
 */
using System.Collections.Generic;
using System.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Data;

namespace ZalviRo.TabularData.Caching.Data.Infrastructure
{
    internal class MemoryDataRowStore : IDataRowStore
    {
        public MemoryDataRowStore()
        {
        }

        /// <summary>
        /// The rows sequence is fully enumerated before this method returns.
        /// </summary>
        public IDataRowLocator StoreRows(IEntity entity, IParametersEntityValues parametersValues, IEnumerable<DataRow> rows)
        {
            var entityData = MemoryDataRowWriter.Write(rows);
            var rowProvider = new MemoryDataRowLocator(entity, entityData);
            return rowProvider;
        }
    }
}
