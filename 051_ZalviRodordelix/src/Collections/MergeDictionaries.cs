/*
 * Extension methods that copy into first every entry of second whose key first lacks; entries
 * already in first win, and a null second does nothing.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public static class MergeDictionaries
    {
        public static void Merge<TKey, TValue>(this IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            if (second == null) return;
            if (first == null) first = new Dictionary<TKey, TValue>();
            foreach (var item in second)
            {
                // Example: first {a:1} and second {a:9, b:2} give first {a:1, b:2}.
                if (!first.ContainsKey(item.Key))
                    first.Add(item.Key, item.Value);
            }
        }

        public static void Merge<TKey, TValue>(this IDictionary<TKey, TValue> first, IDictionaryRO<TKey, TValue> second)
        {
            if (second == null) return;
            if (first == null) first = new Dictionary<TKey, TValue>();
            foreach (var item in second)
            {
                if (!first.ContainsKey(item.Key))
                    first.Add(item.Key, item.Value);
            }
        }
    }
}
