using System.Data;
using System.Data.SqlClient;

namespace ZalviRo.TabularData.OrmCache.Infrastructure
{
    /// <summary>
    /// Reader over a cache table that also exposes the server and table it reads.
    /// </summary>
    public interface IOrmCacheDbDataReader : IDataReader
    {
        string DataSource
        {
            get;
        }

        string TablePath
        {
            get;
        }
    }

    public interface IOrmCacheDbDataReaderAdvanced : IOrmCacheDbDataReader
    {
        /// <summary>
        /// Retrieves the string representation of a fied with the given ordinalPosition.
        /// Until the moment of this SimpleDbDataReader class was created, only the .GetValue() method could retrieve a value with no boxing operation.
        /// The problem is that the value retrived with .GetValue() has .ToString() method implemented in a way that returns typeof(type of field data)
        /// </summary>       
        /// <returns>The FieldType.ToString() of the field with the given ordinalPosition</returns>
        string GetFieldString(int i);
    }
}
