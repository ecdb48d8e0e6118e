/*
 * Remembers insertion order in a queue beside the dictionary and, once a size cap is reached,
 * evicts the oldest key before adding; re-adding a key moves it to newest.
 */
using System.Collections.Generic;
using System.Linq;

namespace DVWEB
{
	public class CustomDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		private Queue<TKey> orderedKeys = new Queue<TKey>();

		public new void Add(TKey key, TValue value)
		{
			if (ContainsKey(key))
			{
				Remove(key);
				orderedKeys = new Queue<TKey>(orderedKeys.Where(k => !Comparer.Equals(k, key)));
			}

			orderedKeys.Enqueue(key);

			// Zero disables the cap; with a cap of 3 and three entries, a fourth new key first
			// evicts the earliest one.
			if (this.MaxItemsToHold != 0 && this.Count >= this.MaxItemsToHold)
			{
				Remove(orderedKeys.Dequeue());
			}

			base.Add(key, value);
		}

		/// <summary>
		/// Max number of items this dictionary can hold
		/// </summary>
		public int MaxItemsToHold { get; set; }
	}
}
