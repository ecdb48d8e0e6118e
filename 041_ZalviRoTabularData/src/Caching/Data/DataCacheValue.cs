/*
 * Wraps a row locator with an expiration time and orders entries by stored size, largest first;
 * the entity path is kept for ToString.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.TabularData.Caching.Data.Infrastructure;
using System;

namespace ZalviRo.TabularData.Caching.Data
{
    class DataCacheValue : CacheExpiration<string, DataCacheValue>, IComparable<DataCacheValue>, IComparable
    {
        public IDataRowLocator DataRowLocator { get; set; }

        string _entityPath;

        public DataCacheValue(string entityPath, IDataRowLocator dataRowLocator, double ttlInMinutes) : base(ttlInMinutes)
        {
            DataRowLocator = dataRowLocator;
            _entityPath = entityPath;
        }

        public override string ToString()
        {
            return $"{_entityPath}: {(DataRowLocator.Length/ 1024d)} KB";
        }

        public int CompareTo(DataCacheValue other)
        {
            if (this == other) return 0;
            if (other == null) return int.MinValue;
            // The result is negated, so a larger Length compares as smaller and sorts earlier; a
            // null other sorts after this.
            return -DataRowLocator.Length.CompareTo(other.DataRowLocator.Length);
        }

        public override int CompareTo(object obj)
        {
            return CompareTo(obj as DataCacheValue);
        }
    }
}
