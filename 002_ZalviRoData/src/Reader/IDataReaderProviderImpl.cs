using System.Data;

namespace ZalviRo.Data.Reader
{
    /// <summary>
    /// Hands out the one reader it was given, every time it is asked.
    /// </summary>
    public class IDataReaderProviderImpl : IDataReaderProvider
    {
        private IDataReader reader;

        public IDataReaderProviderImpl(IDataReader reader)
        {
            this.reader = reader;
        }

        public IDataReader GetDataReader()
        {
            return reader;
        }
    }
}
