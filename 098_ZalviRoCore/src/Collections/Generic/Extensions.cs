using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
	public static class Extensions
	{
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
		{
			// A null sequence counts as empty; Any() starts enumerating a non-null sequence.
			return enumerable == null || !enumerable.Any();
		}

		public static IList<TValue> GetKeyValues<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> lst, TKey key)
		{
			// Returns every matching value, so duplicates are kept, and an empty list when nothing
			// matches. Calls Equals on each stored key, so a null key throws.
			return lst.Where(data => data.Key.Equals(key)).Select(data => data.Value).ToList();
		}

		/// <summary>
		/// Returns the value with the specified key (returns the default value if 'throwIfNotFound' is false)
		/// </summary>
		/// <param name="throwIfNotFound">false to prevent a KeyNotFound being thrown if the key isn't found</param>
		public static TValue Lookup<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, bool throwIfNotFound = true)
		{
			TValue v;
			if (!dict.TryGetValue(key, out v))
			{
				if (throwIfNotFound)
					throw new KeyNotFoundException("The specified key was not found (" + key.ToString() + ")"); // don't create a 'Core.Collections.Generic.KeyNotFoundException' to throw... it's just too risky to use throughout the domain
				else
					v = default(TValue);
			}
			return v;
		}

		public static TValue FindValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, bool throwIfNotFound = true)
		{
			return Lookup(dict, key, throwIfNotFound);
		}

		/// <summary>
		/// Returns the value with the specified key (or the 'default' keyword if that key does not exist)
		/// </summary>
		public static TValue LookupWithDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
		{
			TValue v;
			if (!dict.TryGetValue(key, out v))
				v = defaultValue;
			return v;
		}

	}
}
