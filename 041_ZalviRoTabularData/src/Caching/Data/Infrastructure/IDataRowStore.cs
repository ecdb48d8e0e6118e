/*
 * Contract for storing an entity's row sequence and getting back a locator that replays it.
 * MemoryDataRowStore keeps the rows in memory.
 */
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System.Collections.Generic;
using System.Data;

namespace ZalviRo.TabularData.Caching.Data.Infrastructure
{
    public interface IDataRowStore
    {
        IDataRowLocator StoreRows(IEntity entity, IParametersEntityValues parametersValues, IEnumerable<DataRow> rows);
    }
}
