/*
 * Dictionary whose own Add keeps keys in insertion order in a queue and, once MaxItemsToHold is
 * reached, evicts the oldest key; re-adding a key moves it to the newest position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DVWEB
{
    public class CustomDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public int MaxItemsToHold { get; set; }

        private Queue<TKey> orderedKeys = new Queue<TKey>();

        public new void Add(TKey key, TValue value)
        {
            if (this.ContainsKey(key))
            {
                this.Remove(key);
                orderedKeys = new Queue<TKey>(orderedKeys.Where(k => !this.Comparer.Equals(k, key)));
            }

            orderedKeys.Enqueue(key);

            // Zero means no limit.
            if (MaxItemsToHold != 0 && Count >= MaxItemsToHold)
            {
                this.Remove(orderedKeys.Dequeue());
            }

            base.Add(key, value);
        }
    }
}
