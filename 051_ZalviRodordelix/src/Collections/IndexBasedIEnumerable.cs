namespace ZalviRo.dordelix.Collections
{
    /// <summary>
    /// Wraps one indexable item (e.g. a DataRow) for a LINQ projection; ALL is the item itself.
    /// </summary>
    public class IndexBasedIEnumerable<T>
    {
        public IndexBasedIEnumerable(T all)
        {
            ALL = all;
        }

        public T ALL { get; private set; }
    }
}
