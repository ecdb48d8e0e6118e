/*
 * One index on a cache table: name, key and included fields, clustered and unique flags, and its
 * SQL for a table path.
 */
using System.Collections.Generic;

namespace ZalviRo.TabularData.OrmCache.Indexes
{
    public interface IIndexDefinition
    {
        bool Clustered { get; }
        bool Unique { get; }
        string Name { get; }
        IList<string> Fields { get; }
        IList<string> IncludedFields { get; }

        bool CreateBeforePopulate { get; set; }

        string ToSql(string tablePath);
    }
}
