using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalviRo.dordelix.Collections
{
    /// <summary>
    /// A dictionary handed out for reading only.
    /// </summary>
    public interface IDictionaryRO<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    {
    }

    /// <summary>
    /// Read-only view over a dictionary that its owner keeps writing.
    /// </summary>
    public class IDictionaryROImpl<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>, IDictionaryRO<TKey, TValue>
    {
        public IDictionaryROImpl(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}
