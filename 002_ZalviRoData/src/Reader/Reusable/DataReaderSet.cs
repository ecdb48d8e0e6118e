/*
 * Holds one collection of named reusable readers, made with it.
 */
namespace ZalviRo.Data.Reader.Reusable
{
    public class DataReaderSet
    {
        DataReaderCollection readers = new DataReaderCollection();
        public DataReaderCollection Readers { get { return readers; } }
    }
}
