/*
 * Set of index definitions for a table, rendered as a list of SQL strings.
 */
using System.Collections.Generic;

namespace ZalviRo.TabularData.OrmCache.Indexes
{
    public interface IIndexesDefinition
    {
        IList<IIndexDefinition> Indexes { get; }

        IList<string> ToSql(string tablePath);
    }
}
