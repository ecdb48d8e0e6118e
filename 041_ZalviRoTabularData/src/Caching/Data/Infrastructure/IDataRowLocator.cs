/*
 * Handle to a stored row set that replays it as DataRows and reports its stored length.
 */
using ZalviRo.TabularData.Data;
using System.Collections.Generic;
using System.Data;

namespace ZalviRo.TabularData.Caching.Data.Infrastructure
{
    public interface IDataRowLocator
    {
        IEnumerable<DataRow> GetRows();
        long Length { get; }
    }
}
