/*
 * Life-cycle states of a cached data entry; explicit values keep each number fixed.
 */
namespace ZalviRo.TabularData.OrmCache
{
    enum DataState
    {
        Pending = 0,
        Ready = 1,
        Error = 2,
        Expired = 3,
        Deleted = 4,
    }
}
