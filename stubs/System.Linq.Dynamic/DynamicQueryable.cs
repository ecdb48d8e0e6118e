// Stand-in for System.Linq.Dynamic (the Dynamic LINQ sample library, not served here): the ordering call
// that 083's order-by executors make, handed on to the served System.Linq.Dynamic.Core.
using System.Linq.Dynamic.Core;

namespace System.Linq.Dynamic
{
    public static class DynamicQueryable
    {
        public static IQueryable OrderBy(this IQueryable source, string ordering, params object[] values)
        {
            return DynamicQueryableExtensions.OrderBy(source, ordering, values);
        }
    }
}
