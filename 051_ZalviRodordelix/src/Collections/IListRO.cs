using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalviRo.dordelix.Collections
{
    /// <summary>
    /// A list handed out for reading only.
    /// </summary>
    public interface IListRO<T> : IReadOnlyList<T>
    {
    }

    /// <summary>
    /// Read-only view over a list that its owner keeps writing.
    /// </summary>
    public class IListROImpl<T> : ReadOnlyCollection<T>, IListRO<T>
    {
        public IListROImpl(IList<T> list) : base(list)
        {
        }
    }
}
