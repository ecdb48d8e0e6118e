/*
 * LINQ helpers that filter a query by a large list of values in chunks. GetBlocks cuts the values
 * into arrays, and InRange issues one Where query per array, testing the selected key with
 * Enumerable.Contains.
 */
namespace ZalviRo.Data.Linq
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    public static class Extensions
    {
        public static IEnumerable<T> InRange<T, TValue>
            (
                this IQueryable<T> source,
                Expression<Func<T, TValue>> selector,
                IEnumerable<TValue> values,
                int blockSize = 1000
            )
        {
            MethodInfo containsMethod = null;
            // ref: http://stackoverflow.com/a/1729725/4009707
            foreach (MethodInfo m in typeof(Enumerable).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                // Picks the generic two-argument Contains(source, value) and closes it over TValue
                // for use inside the expression tree.
                if (m.Name == "Contains" && m.IsGenericMethodDefinition && m.GetParameters().Length == 2)
                {
                    containsMethod = m.MakeGenericMethod(typeof(TValue));
                    break;
                }
            }

            if (containsMethod == null)
            {
                throw new InvalidOperationException("Unable to locate Contains");
            }

            foreach (var block in GetBlocks(values, blockSize))
            {
                var param = Expression.Parameter(typeof(T), "row");
                var member = Expression.Invoke(selector, param);
                var constant = Expression.Constant(block, typeof(TValue[]));

                // Builds row => block.Contains(selector(row)). Each block runs as its own query
                // and results are yielded lazily, so a value present in two blocks makes its rows
                // come back twice.
                var subset = Expression.Lambda<Func<T, bool>>(Expression.Call(containsMethod, constant, member), param);
                foreach (var item in source.Where(subset))
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<TValue[]> GetBlocks<TValue>(this IEnumerable<TValue> source, int blockSize)
        {
            // For example, 2500 values with blockSize 1000 give blocks of 1000, 1000 and 500, and
            // no values give no blocks. A negative blockSize makes this List constructor throw
            // once enumeration starts.
            List<TValue> result = new List<TValue>(blockSize);
            foreach (TValue item in source)
            {
                result.Add(item);
                if (result.Count == blockSize)
                {
                    yield return result.ToArray();
                    result.Clear();
                }
            }

            if (result.Count > 0)
            {
                yield return result.ToArray();
            }
        }
    }
}
