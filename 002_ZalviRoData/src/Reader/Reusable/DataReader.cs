/*
 * Wraps a plain IDataReader in a provider so it acts as a named reusable reader.
 */
using System.Data;

namespace ZalviRo.Data.Reader.Reusable
{
    public class DataReader 
        : DataReaderBase 
    {
        public DataReader(string tableName, System.Data.IDataReader reader) 
            : base(tableName, new IDataReaderProviderImpl(reader))
            
        {
        }
    }
}
