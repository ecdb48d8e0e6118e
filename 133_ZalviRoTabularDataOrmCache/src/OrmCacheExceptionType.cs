/*
 * Kinds of cache error: generic, or an invalid data cache table name.
 */
namespace ZalviRo.TabularData.OrmCache
{
    public enum OrmCacheExceptionType
    {
        Generic,
        InvalidDataCacheTableName,
    }
}
