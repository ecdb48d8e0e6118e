/*
 * Declares an empty public class with no members in the cache namespace.
 */
using ZalviRo.Core.Threading;

namespace ZalviRo.TabularData.OrmCache
{
    public class Class1
    {
    }
}
